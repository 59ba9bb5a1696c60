/*
 * Reads, tests and clears a 32-bit slot at byte offset 36 in many unmanaged structures, and also
 * holds three small initializers and several one-line forwarders. Most structure types get a group
 * of up to three methods that work together. A reset writes 0 into the slot and returns the same
 * pointer. A test reports true while the slot is 0. A getter reinterprets the slot's int as a
 * typed pointer. Calling the reset first makes the test true and the getter return null until
 * other code stores an address there.
 */
using std;
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    /// <summary>
    /// Writes 0 into bytes 36 to 39 of the ff structure and returns the same pointer, so a caller
    /// can clear the slot and go on using the result in one expression. No other byte changes.
    /// </summary>
    internal static ff* kvr(ff* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Passes its argument unchanged to ljr and adds no checks of its own, so a null r reaches ljr
    /// as null.
    /// </summary>
    internal static void kvs(ov* r)
    {
        ljr(r);
    }

    /// <summary>
    /// Clears fe's slot the same way. Offset 36 is reached by adding 36 to the raw address rather
    /// than through a named field, so fe's layout must keep that int at byte 36 or this write lands
    /// on other data.
    /// </summary>
    internal static fe* kvu(fe* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Pure pass-through: the ow pointer goes to ljv as given and nothing comes back.
    /// </summary>
    internal static void kvv(ow* r)
    {
        ljv(r);
    }

    /// <summary>
    /// The write goes through an int*, so exactly four bytes of fc are zeroed, from 36 up to 39,
    /// whatever the pointer size of the process.
    /// </summary>
    internal static fc* kvx(fc* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Hands r straight to ljz. Any rules on what r must point to belong to ljz.
    /// </summary>
    internal static void kvy(oy* r)
    {
        ljz(r);
    }

    /// <summary>
    /// Resets fb's offset-36 int and returns r. Returning the argument lets a call such as kwa(p)
    /// stand where a fb* is expected.
    /// </summary>
    internal static fb* kwa(fb* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Forwards the oz pointer to lkd without looking at it.
    /// </summary>
    internal static void kwb(oz* r)
    {
        lkd(r);
    }

    /// <summary>
    /// Zeroes fa's slot at offset 36. Only that int changes, so earlier fields such as offsets 0 to
    /// 35 keep their values.
    /// </summary>
    internal static fa* kwd(fa* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Same four-byte clear, applied to an ez structure.
    /// </summary>
    internal static ez* kwf(ez* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Delegates the pb pointer to lkh unchanged.
    /// </summary>
    internal static void kwg(pb* r)
    {
        lkh(r);
    }

    /// <summary>
    /// Clears ey's int at offset 36 and returns r for chaining.
    /// </summary>
    internal static ey* kwi(ey* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Reset for ew: after this call the int at r + 36 reads back as 0.
    /// </summary>
    internal static ew* kwk(ew* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Reset for ev, with the same in-place write and pointer return.
    /// </summary>
    internal static ev* kwm(ev* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Forwards to lkl, passing the pf pointer through untouched.
    /// </summary>
    internal static void kwn(pf* r)
    {
        lkl(r);
    }

    /// <summary>
    /// Reset for eu. This is the last of the reset-only methods before the groups that also read
    /// and test the slot.
    /// </summary>
    internal static eu* kwp(eu* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Sends the pg pointer on to lkp.
    /// </summary>
    internal static void kwq(pg* r)
    {
        lkp(r);
    }

    /// <summary>
    /// Reads the int at offset 36 of kj and casts it to pr*. Nothing is checked here, so a cleared
    /// slot yields a null pr*. Test with kwu before dereferencing the result.
    /// </summary>
    internal static pr* kws(kj* r)
    {
        // If the slot holds 0x00401000, the returned pointer is 0x00401000. After kwv has run, it
        // is null.
        return (pr*)(*(int*)((IntPtr)r + 36));
    }

    /// <summary>
    /// The ternary maps a nonzero slot to 0 and a zero slot to 1, and the outer != 0 turns that
    /// into a bool. So the result is true only while kj's slot is 0. Example: slot 0 gives 1 and
    /// then true, and slot 0x2000 gives 0 and then false. The U1 attribute returns the bool as a
    /// single byte to native callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kwu(kj* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    /// <summary>
    /// After this call kwu reports true and kws returns null for the same kj, the empty state both
    /// of them test for.
    /// </summary>
    internal static kj* kwv(kj* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Getter for kk: the stored int becomes a ps* with no change to its value.
    /// </summary>
    internal static ps* kww(kk* r)
    {
        return (ps*)(*(int*)((IntPtr)r + 36));
    }

    /// <summary>
    /// True exactly when kk's offset-36 int equals 0, since (int)IntPtr.Zero is 0.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kwy(kk* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static kk* kwz(kk* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Gives back kl's slot as a pt*. It is null whenever kxd has cleared it and nothing has stored
    /// an address since.
    /// </summary>
    internal static pt* kxa(kl* r)
    {
        return (pt*)(*(int*)((IntPtr)r + 36));
    }

    /// <summary>
    /// Empty test for kl. It reads the slot and never writes it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kxc(kl* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static kl* kxd(kl* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Casts km's offset-36 int to pu*. The int is read once, so the value reflects the slot at the
    /// moment of the call.
    /// </summary>
    internal static pu* kxe(km* r)
    {
        return (pu*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kxg(km* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    /// <summary>
    /// Clears km's slot. A following kxg call then returns true.
    /// </summary>
    internal static km* kxh(km* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// kn's slot read out as a pv*.
    /// </summary>
    internal static pv* kxi(kn* r)
    {
        return (pv*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kxk(kn* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    /// <summary>
    /// Zeroes kn's slot, which makes kxi return null and kxk return true.
    /// </summary>
    internal static kn* kxl(kn* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Returns ko's stored address typed as pw*.
    /// </summary>
    internal static pw* kxm(ko* r)
    {
        return (pw*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kxo(ko* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    /// <summary>
    /// Reset for ko. It returns r unchanged, so the call can wrap a fresh pointer in one
    /// expression.
    /// </summary>
    internal static ko* kxp(ko* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Getter for kp, yielding px*.
    /// </summary>
    internal static px* kxq(kp* r)
    {
        return (px*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kxs(kp* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    /// <summary>
    /// Writes 0 to kp's slot. The result is the same kp* that was passed in.
    /// </summary>
    internal static kp* kxt(kp* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Reads kq's slot as a py*. It pairs with kxw, which says whether this value is null.
    /// </summary>
    internal static py* kxu(kq* r)
    {
        return (py*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kxw(kq* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static kq* kxx(kq* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Initializes kr in three steps. It zeroes the ints at offsets 0 and 4, passes r viewed as a
    /// qa* to lzv, and stores lzv's int result at offset 0, while offset 4 stays 0. The zeroing
    /// comes first so anything lzv reads through r starts from zero rather than leftover memory.
    /// The method returns r.
    /// </summary>
    internal static kr* kxy(kr* r, qb* _Parg)
    {
        *(int*)r = 0;
        *(int*)((IntPtr)r + 4) = 0;
        *(int*)r = lzv((qa*)r);
        return r;
    }

    /// <summary>
    /// Same three-step setup for ks through lzw and a qd* view. Example: if lzw returns 5, the
    /// structure ends with 5 at offset 0 and 0 at offset 4.
    /// </summary>
    internal static ks* kxz(ks* r, qe* _Parg)
    {
        *(int*)r = 0;
        *(int*)((IntPtr)r + 4) = 0;
        *(int*)r = lzw((qd*)r);
        return r;
    }

    /// <summary>
    /// Setup for kt: clear the first two ints, then fill offset 0 from lzx called on r as a qg*.
    /// </summary>
    internal static kt* kya(kt* r, qh* _Parg)
    {
        *(int*)r = 0;
        *(int*)((IntPtr)r + 4) = 0;
        *(int*)r = lzx((qg*)r);
        return r;
    }

    /// <summary>
    /// kw's slot as a qk*. Check kyd before use.
    /// </summary>
    internal static qk* kyb(kw* r)
    {
        return (qk*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kyd(kw* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    /// <summary>
    /// Clears kw's slot so kyb returns null.
    /// </summary>
    internal static kw* kye(kw* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Returns kx's stored address as ql*.
    /// </summary>
    internal static ql* kyf(kx* r)
    {
        return (ql*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kyh(kx* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    /// <summary>
    /// After this reset, kyh reports true for this kx.
    /// </summary>
    internal static kx* kyi(kx* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Reads ky's offset-36 int as a qm*.
    /// </summary>
    internal static qm* kyj(ky* r)
    {
        return (qm*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kyl(ky* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static ky* kym(ky* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// kz's slot returned as qn*.
    /// </summary>
    internal static qn* kyn(kz* r)
    {
        return (qn*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kyp(kz* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static kz* kyq(kz* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Getter for la, yielding qo*.
    /// </summary>
    internal static qo* kyr(la* r)
    {
        return (qo*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kyt(la* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static la* kyu(la* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// lb's slot reinterpreted as qp*.
    /// </summary>
    internal static qp* kyv(lb* r)
    {
        return (qp*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kyx(lb* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lb* kyy(lb* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Returns le's slot as qs*. A zero slot gives a null qs*.
    /// </summary>
    internal static qs* kyz(le* r)
    {
        return (qs*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kzb(le* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static le* kzc(le* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Casts lg's slot to qu*.
    /// </summary>
    internal static qu* kzd(lg* r)
    {
        return (qu*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kzf(lg* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lg* kzg(lg* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Getter for lj, producing qx*.
    /// </summary>
    internal static qx* kzh(lj* r)
    {
        return (qx*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kzj(lj* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lj* kzk(lj* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// lk's stored int as a qy*.
    /// </summary>
    internal static qy* kzl(lk* r)
    {
        return (qy*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kzn(lk* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lk* kzo(lk* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Reads ll's slot as qz*.
    /// </summary>
    internal static qz* kzp(ll* r)
    {
        return (qz*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kzr(ll* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static ll* kzs(ll* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Reads lm's slot as ra*. Pair it with kzv to tell null from a stored address.
    /// </summary>
    internal static ra* kzt(lm* r)
    {
        return (ra*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kzv(lm* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lm* kzw(lm* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// ln's slot as an rb*.
    /// </summary>
    internal static rb* kzx(ln* r)
    {
        return (rb*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool kzz(ln* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static ln* laa(ln* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Returns lo's stored address as rd*.
    /// </summary>
    internal static rd* lab(lo* r)
    {
        return (rd*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lad(lo* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lo* lae(lo* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// lp's slot returned typed as re*.
    /// </summary>
    internal static re* laf(lp* r)
    {
        return (re*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lah(lp* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lp* lai(lp* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Getter for lq, giving rf*.
    /// </summary>
    internal static rf* laj(lq* r)
    {
        return (rf*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lal(lq* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lq* lam(lq* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Reads lr's offset-36 int as rg*.
    /// </summary>
    internal static rg* lan(lr* r)
    {
        return (rg*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lap(lr* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lr* laq(lr* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// ls's slot as rh*.
    /// </summary>
    internal static rh* lar(ls* r)
    {
        return (rh*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lat(ls* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static ls* lau(ls* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Returns lt's slot typed as ri*.
    /// </summary>
    internal static ri* lav(lt* r)
    {
        return (ri*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lax(lt* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lt* lay(lt* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Getter for lu, giving rj*.
    /// </summary>
    internal static rj* laz(lu* r)
    {
        return (rj*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lbb(lu* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lu* lbc(lu* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// lv's stored address as rk*.
    /// </summary>
    internal static rk* lbd(lv* r)
    {
        return (rk*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lbf(lv* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lv* lbg(lv* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// lw's slot reinterpreted as rl*.
    /// </summary>
    internal static rl* lbh(lw* r)
    {
        return (rl*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lbj(lw* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lw* lbk(lw* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Reads lx's slot as rm*.
    /// </summary>
    internal static rm* lbl(lx* r)
    {
        return (rm*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lbn(lx* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lx* lbo(lx* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// ly's slot returned as rn*.
    /// </summary>
    internal static rn* lbp(ly* r)
    {
        return (rn*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lbr(ly* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static ly* lbs(ly* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Casts lz's offset-36 int to ro*.
    /// </summary>
    internal static ro* lbt(lz* r)
    {
        return (ro*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lbv(lz* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static lz* lbw(lz* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Getter for ma, giving rp*.
    /// </summary>
    internal static rp* lbx(ma* r)
    {
        return (rp*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lbz(ma* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static ma* lca(ma* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// mb's slot as an rq*.
    /// </summary>
    internal static rq* lcb(mb* r)
    {
        return (rq*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lcd(mb* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mb* lce(mb* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Reads mc's slot and types it as rr*.
    /// </summary>
    internal static rr* lcf(mc* r)
    {
        return (rr*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lch(mc* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mc* lci(mc* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// md's stored int becomes an rs*.
    /// </summary>
    internal static rs* lcj(md* r)
    {
        return (rs*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lcl(md* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static md* lcm(md* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// me's slot returned as rt*.
    /// </summary>
    internal static rt* lcn(me* r)
    {
        return (rt*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lcp(me* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static me* lcq(me* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Getter for mf, giving ru*.
    /// </summary>
    internal static ru* lcr(mf* r)
    {
        return (ru*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lct(mf* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mf* lcu(mf* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Reads mg's slot as rv*.
    /// </summary>
    internal static rv* lcv(mg* r)
    {
        return (rv*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lcx(mg* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mg* lcy(mg* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// mj's slot as ry*. It is null after ldc.
    /// </summary>
    internal static ry* lcz(mj* r)
    {
        return (ry*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ldb(mj* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mj* ldc(mj* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Returns mk's slot typed as rz*.
    /// </summary>
    internal static rz* ldd(mk* r)
    {
        return (rz*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ldf(mk* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mk* ldg(mk* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Getter for ml, yielding sa*.
    /// </summary>
    internal static sa* ldh(ml* r)
    {
        return (sa*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ldj(ml* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static ml* ldk(ml* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// mm's offset-36 int as sb*.
    /// </summary>
    internal static sb* ldl(mm* r)
    {
        return (sb*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ldn(mm* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mm* ldo(mm* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Reads mn's slot as sc*.
    /// </summary>
    internal static sc* ldp(mn* r)
    {
        return (sc*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ldr(mn* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mn* lds(mn* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// mo's slot returned as sd*.
    /// </summary>
    internal static sd* ldt(mo* r)
    {
        return (sd*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ldv(mo* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mo* ldw(mo* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Casts mr's slot to sg*.
    /// </summary>
    internal static sg* ldx(mr* r)
    {
        return (sg*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ldz(mr* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mr* lea(mr* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Getter for ms, giving sh*.
    /// </summary>
    internal static sh* leb(ms* r)
    {
        return (sh*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool led(ms* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static ms* lee(ms* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// mt's slot as si*.
    /// </summary>
    internal static si* lef(mt* r)
    {
        return (si*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool leh(mt* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mt* lei(mt* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Reads mu's slot and types it as sj*.
    /// </summary>
    internal static sj* lej(mu* r)
    {
        return (sj*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lel(mu* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mu* lem(mu* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// mv's stored address as sk*.
    /// </summary>
    internal static sk* len(mv* r)
    {
        return (sk*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lep(mv* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mv* leq(mv* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Returns mw's slot as sl*.
    /// </summary>
    internal static sl* ler(mw* r)
    {
        return (sl*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool leu(mw* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mw* lev(mw* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// mx's slot reinterpreted as sm*.
    /// </summary>
    internal static sm* lew(mx* r)
    {
        return (sm*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ley(mx* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static mx* lez(mx* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Getter for nb, giving sq*.
    /// </summary>
    internal static sq* lfa(nb* r)
    {
        return (sq*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lfc(nb* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static nb* lfd(nb* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Reads nc's slot as sr*.
    /// </summary>
    internal static sr* lfe(nc* r)
    {
        return (sr*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lfg(nc* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static nc* lfh(nc* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// ne's offset-36 int returned as st*.
    /// </summary>
    internal static st* lfi(ne* r)
    {
        return (st*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lfk(ne* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static ne* lfl(ne* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// nf's slot as su*.
    /// </summary>
    internal static su* lfm(nf* r)
    {
        return (su*)(*(int*)((IntPtr)r + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool lfo(nf* r)
    {
        return ((*(int*)((IntPtr)r + 36) != (int)IntPtr.Zero ? 0 : 1) != 0);
    }

    internal static nf* lfp(nf* r)
    {
        *(int*)((IntPtr)r + 36) = 0;
        return r;
    }

    /// <summary>
    /// Reads ng's offset-36 int and returns it as an sv*. Like the other getters it performs no
    /// null check.
    /// </summary>
    internal static sv* lfq(ng* r)
    {
        return (sv*)(*(int*)((IntPtr)r + 36));
    }
}
