// Written for this build: the key table of the 12-lead record parser is a hidden string table and
// its decoder is missing. Each entry holds its own name, undecoded, so no key of a real recording
// matches (the README says so).
namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Each constant holds its own three-letter name as its value, so MyKeys.jxv is the string
    /// "jxv". Because they are internal constants, only this assembly can use them, including as
    /// case labels of a switch on a string.
    /// </summary>
    internal static class MyKeys
    {
        /// <summary>
        /// The names run in ordinal order, from jxv to jzz and then from kua to kvx. The order has
        /// no effect at run time.
        /// </summary>
        internal const string jxv = "jxv";

        internal const string jxw = "jxw";

        internal const string jxx = "jxx";

        internal const string jxy = "jxy";

        internal const string jxz = "jxz";

        internal const string jya = "jya";

        internal const string jyb = "jyb";

        internal const string jyc = "jyc";

        internal const string jyd = "jyd";

        internal const string jye = "jye";

        internal const string jyf = "jyf";

        internal const string jyg = "jyg";

        internal const string jyh = "jyh";

        internal const string jyi = "jyi";

        internal const string jyj = "jyj";

        internal const string jyk = "jyk";

        internal const string jyl = "jyl";

        internal const string jym = "jym";

        internal const string jyn = "jyn";

        internal const string jyo = "jyo";

        internal const string jyp = "jyp";

        internal const string jyq = "jyq";

        internal const string jyr = "jyr";

        internal const string jys = "jys";

        internal const string jyt = "jyt";

        internal const string jyu = "jyu";

        internal const string jyv = "jyv";

        internal const string jyw = "jyw";

        internal const string jyx = "jyx";

        internal const string jyy = "jyy";

        internal const string jyz = "jyz";

        /// <summary>
        /// All values are distinct. If two were made equal and used as labels in the same switch,
        /// the compiler would reject the duplicate case label.
        /// </summary>
        internal const string jza = "jza";

        internal const string jzb = "jzb";

        internal const string jzc = "jzc";

        internal const string jzd = "jzd";

        internal const string jze = "jze";

        internal const string jzf = "jzf";

        internal const string jzg = "jzg";

        internal const string jzh = "jzh";

        internal const string jzi = "jzi";

        internal const string jzj = "jzj";

        internal const string jzk = "jzk";

        internal const string jzl = "jzl";

        internal const string jzm = "jzm";

        internal const string jzn = "jzn";

        internal const string jzo = "jzo";

        internal const string jzp = "jzp";

        internal const string jzq = "jzq";

        internal const string jzr = "jzr";

        internal const string jzs = "jzs";

        internal const string jzt = "jzt";

        internal const string jzu = "jzu";

        internal const string jzv = "jzv";

        internal const string jzw = "jzw";

        internal const string jzx = "jzx";

        internal const string jzy = "jzy";

        internal const string jzz = "jzz";

        /// <summary>
        /// After jzz the sequence continues with kua, carrying the order over to the first letter.
        /// </summary>
        internal const string kua = "kua";

        internal const string kub = "kub";

        internal const string kuc = "kuc";

        internal const string kud = "kud";

        internal const string kue = "kue";

        internal const string kuf = "kuf";

        internal const string kug = "kug";

        internal const string kuh = "kuh";

        internal const string kui = "kui";

        internal const string kuj = "kuj";

        internal const string kuk = "kuk";

        internal const string kul = "kul";

        internal const string kum = "kum";

        internal const string kun = "kun";

        internal const string kuo = "kuo";

        internal const string kup = "kup";

        internal const string kuq = "kuq";

        internal const string kur = "kur";

        internal const string kus = "kus";

        internal const string kut = "kut";

        internal const string kuu = "kuu";

        internal const string kuv = "kuv";

        internal const string kuw = "kuw";

        internal const string kux = "kux";

        internal const string kuy = "kuy";

        internal const string kuz = "kuz";

        /// <summary>
        /// A constant's value is compiled into every expression that reads it. Since these are
        /// internal, that means only code in this assembly, and a changed value takes effect when
        /// it is rebuilt.
        /// </summary>
        internal const string kva = "kva";

        internal const string kvb = "kvb";

        internal const string kvc = "kvc";

        internal const string kvd = "kvd";

        internal const string kve = "kve";

        internal const string kvf = "kvf";

        internal const string kvg = "kvg";

        internal const string kvh = "kvh";

        internal const string kvi = "kvi";

        internal const string kvj = "kvj";

        internal const string kvk = "kvk";

        internal const string kvl = "kvl";

        internal const string kvm = "kvm";

        internal const string kvn = "kvn";

        internal const string kvo = "kvo";

        internal const string kvp = "kvp";

        internal const string kvq = "kvq";

        internal const string kvr = "kvr";

        internal const string kvs = "kvs";

        internal const string kvt = "kvt";

        internal const string kvu = "kvu";

        internal const string kvv = "kvv";

        internal const string kvw = "kvw";

        /// <summary>
        /// kvx closes the table. A new entry keeps the ordinal order only if its name sorts after
        /// kvx or is placed at its sorted position.
        /// </summary>
        internal const string kvx = "kvx";
    }
}
