/*
 * Holds a target and a callback type, and on Execute passes the stored type to the target; a null
 * target makes Execute do nothing.
 */
namespace Telranor.eNet.Authorization
{
    public class LoginCallback
    {
        private readonly ILoginCallbackTarget _target;
        private readonly LoginCallbackType _type;

        public LoginCallback(ILoginCallbackTarget target, LoginCallbackType type = LoginCallbackType.Default)
        {
            _target = target;
            _type = type;
        }

        public void Execute()
        {
            _target?.Execute(_type);
        }
    }
}
