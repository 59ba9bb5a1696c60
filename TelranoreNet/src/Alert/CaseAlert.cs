/*
 * Base for alerts tied to a case. It fills priority, sender, time and text from the Case. Opening
 * it goes through a login check before asking the case list to open that case, optionally
 * scrolling to a named control.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Workflow;
using Telranor.eNet.Workflow.Database.Entities;

namespace Telranor.eNet.Alert
{
    public abstract class CaseAlert : AlertBase, ILoginCallbackTarget
    {
        private readonly ICaseListControl _caseListControl;
        private readonly Case _case;
        private readonly string _nameOfControlToScrollTo;

        public override string ItemId => _case.ServerId.ToString();

        protected CaseAlert(AuthService authService, SoundInfo soundInfo, ICaseListControl caseListControl, Case @case, string nameOfControlToScrollTo = "") :
            base(authService, soundInfo)
        {
            _caseListControl = caseListControl;
            _case = @case;
            _nameOfControlToScrollTo = nameOfControlToScrollTo;
            // The case priority is cast straight into the messenger Priorities enum, so values map
            // by their numbers.
            Priority = (Messenger.Priorities)@case.Priority;
            From = $"{_case?.CreatedByDisplayName} ({_case?.CreatedByFacilityName})";
            CreatedTime = _case?.CreatedTime.ToLocalTime() ?? System.DateTime.Now;
            Info = $"New {_case?.Type} Case #{_case?.SequenceNumber}";
        }

        public override void Open()
        {
            base.Open();
            // If a login window is shown, opening stops here; the callback wraps this alert, and
            // its Execute calls Open again once login reports back.
            if (AuthService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(new LoginCallback(this)))
            {
                return;
            }

            _caseListControl.OpenCase(_case.ServerId, OpenCaseReason.AlertWindow, _nameOfControlToScrollTo);
        }

        public bool IsAssociatedWithCase(int caseServerId)
        {
            return caseServerId == _case?.ServerId;
        }

        void ILoginCallbackTarget.Execute(LoginCallbackType loginCallbackType)
        {
            Open();
        }
    }
}
