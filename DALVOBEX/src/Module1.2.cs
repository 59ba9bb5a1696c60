/*
 * Reads, tests and writes one 32-bit slot at byte offset 36 inside many unmanaged structures,
 * using raw pointer arithmetic instead of declared fields. Most helpers come in sets per structure
 * type: a getter casts the slot to a pointer of a second type, a test reports whether the slot is
 * zero, and a clearer zeroes it and returns the same pointer so the call can be nested. Later
 * helpers store a caller-given pointer into the slot and check whether the slot holds the
 * structure's own address. Three helpers write offset 0 instead, with a value computed by lzv, lzw
 * or lzx. No helper checks r for null or keeps state; those touching offset 36 use bytes 36 to 39,
 * so r must cover at least 40 bytes.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Returns true when the four bytes at offset 36 of r read as integer zero. For r at address
    /// 4096 that means bytes 4132 to 4135. The attribute marshals the bool result as a single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lfs(std.ng* r) => *(int*)((byte*)r + 36) == 0;

    /// <summary>
    /// Zeroes the slot and returns the same pointer it was given, so a caller can clear and pass
    /// the structure on in one expression. After this call, lfs on the same r returns true.
    /// </summary>
    internal static unsafe std.ng* lft(std.ng* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Widens the stored 32-bit value back to an std.sx pointer without checking it. A zero slot
    /// gives a null pointer, which is the case lfw reports, so the result can be dereferenced only
    /// when lfw is false.
    /// </summary>
    internal static unsafe std.sx* lfu(std.ni* r) => (std.sx*)*(int*)((byte*)r + 36);

    /// <summary>
    /// Same zero test as lfs, but for std.ni. It reads the same four bytes that lfu turns into a
    /// pointer, so true here means lfu returns null.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lfw(std.ni* r) => *(int*)((byte*)r + 36) == 0;

    /// <summary>
    /// Clears the slot of an std.ni and returns r. Afterwards lfu yields a null std.sx pointer and
    /// lfw yields true until something writes the slot again.
    /// </summary>
    internal static unsafe std.ni* lfx(std.ni* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Getter of the std.nj set. lga tests the same slot and lgb clears it, so a clear made through
    /// lgb is seen by both lfy and lga.
    /// </summary>
    internal static unsafe std.sy* lfy(std.nj* r) => (std.sy*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lga(std.nj* r) => *(int*)((byte*)r + 36) == 0;

    /// <summary>
    /// Writes the four zero bytes directly and leaves every other byte of the std.nj untouched.
    /// </summary>
    internal static unsafe std.nj* lgb(std.nj* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// std.nk set: the slot is read as std.sz. lge is its zero test and lgf its clearer, which work
    /// exactly as in the sets above.
    /// </summary>
    internal static unsafe std.sz* lgc(std.nk* r) => (std.sz*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lge(std.nk* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.nk* lgf(std.nk* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// std.nl set, with std.ta as the target type. As with every getter here, the cast does no
    /// range or alignment check on the stored value.
    /// </summary>
    internal static unsafe std.ta* lgg(std.nl* r) => (std.ta*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lgi(std.nl* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.nl* lgj(std.nl* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// std.no set, read as std.td. lgm and lgn follow the same test-then-clear pattern on offset
    /// 36.
    /// </summary>
    internal static unsafe std.td* lgk(std.no* r) => (std.td*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lgm(std.no* r) => *(int*)((byte*)r + 36) == 0;

    /// <summary>
    /// Returns the pointer value it received, not a copy of the structure, so changes made through
    /// the result affect the same memory.
    /// </summary>
    internal static unsafe std.no* lgn(std.no* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.te* lgo(std.np* r) => (std.te*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lgq(std.np* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.np* lgr(std.np* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// std.nq set, read as std.tf. The slot stays at offset 36 whatever the structure type, so only
    /// the pointer types differ from the other sets.
    /// </summary>
    internal static unsafe std.tf* lgs(std.nq* r) => (std.tf*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lgu(std.nq* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.nq* lgv(std.nq* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// std.nr set, read as std.tg. lgy is true exactly when this getter would return null.
    /// </summary>
    internal static unsafe std.tg* lgw(std.nr* r) => (std.tg*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lgy(std.nr* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.nr* lgz(std.nr* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.th* lha(std.ns* r) => (std.th*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lhc(std.ns* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.ns* lhd(std.ns* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.ti* lhe(std.nt* r) => (std.ti*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lhg(std.nt* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.nt* lhh(std.nt* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// std.nu set, read as std.tj. lhk tests it and lhl clears it.
    /// </summary>
    internal static unsafe std.tj* lhi(std.nu* r) => (std.tj*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lhk(std.nu* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.nu* lhl(std.nu* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.tk* lhm(std.nv* r) => (std.tk*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lho(std.nv* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.nv* lhp(std.nv* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.tl* lhq(std.nw* r) => (std.tl*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lhs(std.nw* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.nw* lht(std.nw* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// std.nx set, read as std.tn. Its companions lhw and lhx share the same four bytes.
    /// </summary>
    internal static unsafe std.tn* lhu(std.nx* r) => (std.tn*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lhw(std.nx* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.nx* lhx(std.nx* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.to* lhy(std.ny* r) => (std.to*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lia(std.ny* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.ny* lib(std.ny* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.tp* lic(std.nz* r) => (std.tp*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lie(std.nz* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.nz* lif(std.nz* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// std.oa set, read as std.tq. Clearing through lij makes lii true and this getter null.
    /// </summary>
    internal static unsafe std.tq* lig(std.oa* r) => (std.tq*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lii(std.oa* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.oa* lij(std.oa* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.tr* lik(std.ob* r) => (std.tr*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lim(std.ob* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.ob* lin(std.ob* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.ts* lio(std.oc* r) => (std.ts*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool liq(std.oc* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.oc* lir(std.oc* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// std.oe set, read as std.tu. liu and liv complete the set.
    /// </summary>
    internal static unsafe std.tu* lis(std.oe* r) => (std.tu*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool liu(std.oe* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.oe* liv(std.oe* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.tv* liw(std.of* r) => (std.tv*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool liy(std.of* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.of* liz(std.of* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// std.om set, read as std.uc. From here on the target types skip letters, but the pattern is
    /// unchanged.
    /// </summary>
    internal static unsafe std.uc* lja(std.om* r) => (std.uc*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ljc(std.om* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.om* ljd(std.om* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.uf* lje(std.oq* r) => (std.uf*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ljg(std.oq* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.oq* ljh(std.oq* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.uh* lji(std.ot* r) => (std.uh*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ljk(std.ot* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.ot* ljl(std.ot* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// std.ou set, read as std.ui. ljo is its zero test and ljp its clearer.
    /// </summary>
    internal static unsafe std.ui* ljm(std.ou* r) => (std.ui*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ljo(std.ou* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.ou* ljp(std.ou* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.uj* ljq(std.ov* r) => (std.uj*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ljs(std.ov* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.ov* ljt(std.ov* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.uk* lju(std.ow* r) => (std.uk*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ljw(std.ow* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.ow* ljx(std.ow* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// std.oy set, read as std.um. lka and lkb act on the same slot.
    /// </summary>
    internal static unsafe std.um* ljy(std.oy* r) => (std.um*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lka(std.oy* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.oy* lkb(std.oy* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.un* lkc(std.oz* r) => (std.un*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lke(std.oz* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.oz* lkf(std.oz* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    internal static unsafe std.up* lkg(std.pb* r) => (std.up*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lki(std.pb* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.pb* lkj(std.pb* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// std.pf set, read as std.ut. lkm and lkn complete the set.
    /// </summary>
    internal static unsafe std.ut* lkk(std.pf* r) => (std.ut*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lkm(std.pf* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.pf* lkn(std.pf* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Last getter of this kind, for std.pg read as std.uu. lkq tests the slot and lkr clears it.
    /// </summary>
    internal static unsafe std.uu* lko(std.pg* r) => (std.uu*)*(int*)((byte*)r + 36);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lkq(std.pg* r) => *(int*)((byte*)r + 36) == 0;

    internal static unsafe std.pg* lkr(std.pg* r)
    {
        *(int*)((byte*)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Stores the address _Ptr in the slot at offset 36 as a 32-bit int. A null _Ptr stores zero.
    /// Storing r's own address makes lkt true.
    /// </summary>
    internal static unsafe void lks(std.kj* r, std.pr* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    /// <summary>
    /// True only when the slot equals r's own address. Both values are wrapped in IntPtr, so the
    /// test compares addresses, not contents. Example: r at 4096 with 4096 stored gives true; 0 or
    /// 8192 gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lkt(std.kj* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    /// <summary>
    /// Store helper for std.kk taking an std.ps pointer. Its check, lkv, compares the slot with r.
    /// </summary>
    internal static unsafe void lku(std.kk* r, std.ps* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lkv(std.kk* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    /// <summary>
    /// std.kl with std.pt. lkx reports whether the value stored here is r itself.
    /// </summary>
    internal static unsafe void lkw(std.kl* r, std.pt* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lkx(std.kl* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    /// <summary>
    /// std.km with std.pu. Like every store helper here, it overwrites the slot without reading its
    /// old value.
    /// </summary>
    internal static unsafe void lky(std.km* r, std.pu* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lkz(std.km* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lla(std.kn* r, std.pv* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool llb(std.kn* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void llc(std.ko* r, std.pw* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lld(std.ko* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    /// <summary>
    /// std.kp with std.px, checked by llf.
    /// </summary>
    internal static unsafe void lle(std.kp* r, std.px* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool llf(std.kp* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    /// <summary>
    /// std.kq with std.py. llh is its self-address test.
    /// </summary>
    internal static unsafe void llg(std.kq* r, std.py* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool llh(std.kq* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    /// <summary>
    /// Writes offset 0 of r, not offset 36. The value is lzv's result on the same address viewed as
    /// std.qa. The target address is formed first, then lzv runs, and only then is the write made,
    /// so lzv sees the first four bytes before they change.
    /// </summary>
    internal static unsafe void lli(std.kr* r) => *(int*)r = (int)lzv((std.qa*)r);

    /// <summary>
    /// Same pattern as lli: lzw runs on r viewed as std.qd, and its result, narrowed to an int,
    /// replaces the first four bytes of r.
    /// </summary>
    internal static unsafe void llj(std.ks* r) => *(int*)r = (int)lzw((std.qd*)r);

    /// <summary>
    /// Same pattern with lzx and std.qg. Only bytes 0 to 3 of r are written.
    /// </summary>
    internal static unsafe void llk(std.kt* r) => *(int*)r = (int)lzx((std.qg*)r);

    /// <summary>
    /// The store and self-address pattern resumes: std.kw with std.qk, checked by llm.
    /// </summary>
    internal static unsafe void lll(std.kw* r, std.qk* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    /// <summary>
    /// Reads the slot written by lll. It returns false after a store of any address other than r,
    /// including null.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool llm(std.kw* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lln(std.kx* r, std.ql* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool llo(std.kx* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void llp(std.ky* r, std.qm* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool llq(std.ky* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void llr(std.kz* r, std.qn* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lls(std.kz* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void llt(std.la* r, std.qo* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool llu(std.la* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void llv(std.lb* r, std.qp* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool llw(std.lb* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    /// <summary>
    /// std.le with std.qs. lly tests whether the slot points back at r.
    /// </summary>
    internal static unsafe void llx(std.le* r, std.qs* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lly(std.le* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void llz(std.lg* r, std.qu* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lma(std.lg* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lmb(std.lj* r, std.qx* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lmc(std.lj* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lmd(std.lk* r, std.qy* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lme(std.lk* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lmf(std.ll* r, std.qz* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lmg(std.ll* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    /// <summary>
    /// std.lm with std.ra, checked by lmi.
    /// </summary>
    internal static unsafe void lmh(std.lm* r, std.ra* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lmi(std.lm* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lmj(std.ln* r, std.rb* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lmk(std.ln* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lml(std.lo* r, std.rd* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lmm(std.lo* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lmn(std.lp* r, std.re* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lmo(std.lp* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lmp(std.lq* r, std.rf* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lmq(std.lq* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    /// <summary>
    /// std.lr with std.rg, checked by lms.
    /// </summary>
    internal static unsafe void lmr(std.lr* r, std.rg* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lms(std.lr* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lmt(std.ls* r, std.rh* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lmu(std.ls* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lmv(std.lt* r, std.ri* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lmw(std.lt* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lmx(std.lu* r, std.rj* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lmy(std.lu* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lmz(std.lv* r, std.rk* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lna(std.lv* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    /// <summary>
    /// std.lw with std.rl. lnc compares the stored value with r.
    /// </summary>
    internal static unsafe void lnb(std.lw* r, std.rl* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lnc(std.lw* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lnd(std.lx* r, std.rm* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lne(std.lx* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lnf(std.ly* r, std.rn* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lng(std.ly* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    internal static unsafe void lnh(std.lz* r, std.ro* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lni(std.lz* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    /// <summary>
    /// std.ma with std.rp. lnk is its self-address test.
    /// </summary>
    internal static unsafe void lnj(std.ma* r, std.rp* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lnk(std.ma* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);

    /// <summary>
    /// Last store helper: std.mb with std.rq, checked by lnm.
    /// </summary>
    internal static unsafe void lnl(std.mb* r, std.rq* _Ptr) => *(int*)((byte*)r + 36) = (int)_Ptr;

    /// <summary>
    /// True when the slot of an std.mb holds that structure's own address, as it does after lnl is
    /// given r's address cast to std.rq.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lnm(std.mb* r) => new IntPtr(*(int*)((byte*)r + 36)) == new IntPtr(r);
}
