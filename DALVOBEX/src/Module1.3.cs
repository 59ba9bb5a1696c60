/*
 * Reads and writes one 32-bit integer slot that sits 36 bytes into each of many unmanaged
 * structures, using raw pointer arithmetic instead of declared fields. The methods come in three
 * shapes. One stores a second pointer, converted to int, into that slot. One reports whether the
 * slot holds the structure's own address, converted the same way. One takes an ignored first
 * argument and reports whether the slot is non-zero. A store and its matching test share the slot,
 * so that test answers true only after the structure's own pointer was stored there. No method
 * checks for null, so every pointer must reach at least 40 bytes of valid memory.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Writes the address of _Ptr, as an int, into bytes 36 to 39 of r and discards the old value;
    /// lno reads the same slot back. In the default unchecked context, a 64-bit address keeps only
    /// its low 32 bits, and lno compares values converted the same way.
    /// </summary>
    internal static unsafe void lnn(std.mc* r, std.rr* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    /// <summary>
    /// The one-byte marshaling applies only when this bool result is marshaled. The test answers
    /// true only when the slot holds r's own address in the form lnn writes, so calling lnn(r, r)
    /// beforehand makes it true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lno(std.mc* r)
    {
        // Example: with r at address 4096, lnn(r, r) stores 4096 and this returns true. lnn(r, p)
        // with p at 8192 stores 8192 and this returns false. A slot still holding zero returns
        // false for any non-null r.
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Same store as lnn, applied to std.md with a std.rs pointer; lnq is the test that reads this
    /// slot.
    /// </summary>
    internal static unsafe void lnp(std.md* r, std.rs* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    /// <summary>
    /// Pairs with lnp: true only if the stored int equals (int)r, and false for zero or any foreign
    /// pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lnq(std.md* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Stores (int)_Ptr at offset 36 of a std.me; lns later checks whether that value is r's own
    /// address.
    /// </summary>
    internal static unsafe void lnr(std.me* r, std.rt* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lns(std.me* r)
    {
        // Reads four bytes at offset 36, so r must point to at least 40 readable bytes; a null r
        // faults here instead of returning false.
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.mf with a std.ru pointer; passing r itself as _Ptr is what makes lnu return
    /// true.
    /// </summary>
    internal static unsafe void lnt(std.mf* r, std.ru* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lnu(std.mf* r)
    {
        // Both sides go through the same int conversion, so two addresses that differ only above
        // the low 32 bits would compare equal.
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Overwrites the slot of a std.mg; there is no check that _Ptr is non-null, so a null _Ptr
    /// stores zero.
    /// </summary>
    internal static unsafe void lnv(std.mg* r, std.rv* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lnw(std.mg* r)
    {
        // After lnv(r, null) the slot is zero and this yields false, because r is a real address.
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.mj; pairs with lny, which reads the same offset.
    /// </summary>
    internal static unsafe void lnx(std.mj* r, std.ry* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lny(std.mj* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.mk; the value written is only the address, not anything _Ptr points to, so
    /// _Ptr is never dereferenced.
    /// </summary>
    internal static unsafe void lnz(std.mk* r, std.rz* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool loa(std.mk* r)
    {
        // True only when the last value written here equals r's address; loa has no side effects
        // on r.
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Stores a std.sa pointer into a std.ml at the shared offset; loc is the matching test.
    /// </summary>
    internal static unsafe void lob(std.ml* r, std.sa* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool loc(std.ml* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.mm; calling it again simply replaces the earlier pointer, so only the most
    /// recent store counts for loe.
    /// </summary>
    internal static unsafe void lod(std.mm* r, std.sb* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool loe(std.mm* r)
    {
        // Compares the slot with r's own address, as the earlier tests do.
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Writes into a std.mn; the companion test is named log here and is unrelated to any
    /// logarithm.
    /// </summary>
    internal static unsafe void lof(std.mn* r, std.sc* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool log(std.mn* r)
    {
        // Returns true after lof(r, r), and false after lof stores any other pointer.
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.mo with a std.sd pointer.
    /// </summary>
    internal static unsafe void loh(std.mo* r, std.sd* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool loi(std.mo* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.mr; the offset is fixed at 36 regardless of the struct type, so each of these
    /// types must keep an int-sized slot there.
    /// </summary>
    internal static unsafe void loj(std.mr* r, std.sg* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lok(std.mr* r)
    {
        // Test for std.mr, the partner of loj.
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.ms; lom reads the result.
    /// </summary>
    internal static unsafe void lol(std.ms* r, std.sh* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lom(std.ms* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.mt, paired with loo.
    /// </summary>
    internal static unsafe void lon(std.mt* r, std.si* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool loo(std.mt* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.mu; no bounds or type check is made on either pointer.
    /// </summary>
    internal static unsafe void lop(std.mu* r, std.sj* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool loq(std.mu* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.mv; los is its partner.
    /// </summary>
    internal static unsafe void lor(std.mv* r, std.sk* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool los(std.mv* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.mw; lou reads the same four bytes.
    /// </summary>
    internal static unsafe void lot(std.mw* r, std.sl* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lou(std.mw* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.mx, paired with low; the name low does not refer to a lower bound.
    /// </summary>
    internal static unsafe void lov(std.mx* r, std.sm* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool low(std.mx* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.nb with a std.sq pointer; loy tests it.
    /// </summary>
    internal static unsafe void lox(std.nb* r, std.sq* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool loy(std.nb* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.nc; lpa is the matching self-address test.
    /// </summary>
    internal static unsafe void loz(std.nc* r, std.sr* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lpa(std.nc* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.ne, paired with lpc.
    /// </summary>
    internal static unsafe void lpb(std.ne* r, std.st* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lpc(std.ne* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.nf, paired with lpe.
    /// </summary>
    internal static unsafe void lpd(std.nf* r, std.su* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lpe(std.nf* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.ng, paired with lpg.
    /// </summary>
    internal static unsafe void lpf(std.ng* r, std.sv* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lpg(std.ng* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.ni, paired with lpi.
    /// </summary>
    internal static unsafe void lph(std.ni* r, std.sx* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lpi(std.ni* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.nj, paired with lpk.
    /// </summary>
    internal static unsafe void lpj(std.nj* r, std.sy* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lpk(std.nj* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.nk, paired with lpm.
    /// </summary>
    internal static unsafe void lpl(std.nk* r, std.sz* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lpm(std.nk* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.nl with a std.ta pointer, paired with lpo.
    /// </summary>
    internal static unsafe void lpn(std.nl* r, std.ta* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lpo(std.nl* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.no, paired with lpq.
    /// </summary>
    internal static unsafe void lpp(std.no* r, std.td* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lpq(std.no* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.np, paired with lps.
    /// </summary>
    internal static unsafe void lpr(std.np* r, std.te* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lps(std.np* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.nq, paired with lpu.
    /// </summary>
    internal static unsafe void lpt(std.nq* r, std.tf* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lpu(std.nq* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.nr, paired with lpw.
    /// </summary>
    internal static unsafe void lpv(std.nr* r, std.tg* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lpw(std.nr* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.ns, paired with lpy.
    /// </summary>
    internal static unsafe void lpx(std.ns* r, std.th* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lpy(std.ns* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.nt, paired with lqa.
    /// </summary>
    internal static unsafe void lpz(std.nt* r, std.ti* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lqa(std.nt* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.nu, paired with lqc.
    /// </summary>
    internal static unsafe void lqb(std.nu* r, std.tj* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lqc(std.nu* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.nv, paired with lqe.
    /// </summary>
    internal static unsafe void lqd(std.nv* r, std.tk* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lqe(std.nv* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.nw, paired with lqg.
    /// </summary>
    internal static unsafe void lqf(std.nw* r, std.tl* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lqg(std.nw* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.nx, paired with lqi.
    /// </summary>
    internal static unsafe void lqh(std.nx* r, std.tn* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lqi(std.nx* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.ny, paired with lqk.
    /// </summary>
    internal static unsafe void lqj(std.ny* r, std.to* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lqk(std.ny* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.nz, paired with lqm.
    /// </summary>
    internal static unsafe void lql(std.nz* r, std.tp* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lqm(std.nz* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.oa, paired with lqo.
    /// </summary>
    internal static unsafe void lqn(std.oa* r, std.tq* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lqo(std.oa* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.ob, paired with lqq.
    /// </summary>
    internal static unsafe void lqp(std.ob* r, std.tr* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lqq(std.ob* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.oc, paired with lqs.
    /// </summary>
    internal static unsafe void lqr(std.oc* r, std.ts* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lqs(std.oc* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.oe, paired with lqu.
    /// </summary>
    internal static unsafe void lqt(std.oe* r, std.tu* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lqu(std.oe* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.of, paired with lqw.
    /// </summary>
    internal static unsafe void lqv(std.of* r, std.tv* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lqw(std.of* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.om with a std.uc pointer, paired with lqy.
    /// </summary>
    internal static unsafe void lqx(std.om* r, std.uc* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lqy(std.om* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.oq, paired with lra.
    /// </summary>
    internal static unsafe void lqz(std.oq* r, std.uf* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lra(std.oq* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.ot, paired with lrc.
    /// </summary>
    internal static unsafe void lrb(std.ot* r, std.uh* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lrc(std.ot* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.ou, paired with lre.
    /// </summary>
    internal static unsafe void lrd(std.ou* r, std.ui* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lre(std.ou* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.ov, paired with lrg.
    /// </summary>
    internal static unsafe void lrf(std.ov* r, std.uj* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lrg(std.ov* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.ow, paired with lri.
    /// </summary>
    internal static unsafe void lrh(std.ow* r, std.uk* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lri(std.ow* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.oy, paired with lrk.
    /// </summary>
    internal static unsafe void lrj(std.oy* r, std.um* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lrk(std.oy* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.oz, paired with lrm.
    /// </summary>
    internal static unsafe void lrl(std.oz* r, std.un* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lrm(std.oz* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.pb, paired with lro.
    /// </summary>
    internal static unsafe void lrn(std.pb* r, std.up* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lro(std.pb* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.pf, paired with lrq.
    /// </summary>
    internal static unsafe void lrp(std.pf* r, std.ut* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lrq(std.pf* r)
    {
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// Setter for std.pg, the last setter here; lrs is its test.
    /// </summary>
    internal static unsafe void lrr(std.pg* r, std.uu* _Ptr)
    {
        *(int*)((byte*)r + 36) = (int)_Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lrs(std.pg* r)
    {
        // Same self-address comparison as the earlier tests.
        return *(int*)((byte*)r + 36) == (int)r;
    }
    /// <summary>
    /// From here on, each test ignores its first argument and reads only _Other. It returns true
    /// when the int at offset 36 is anything but zero, so it does not matter which address that
    /// slot holds.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lrt(void* unused, std.eu* _Other)
    {
        // Example: a slot holding 4096 gives true, and a slot holding 0 gives false. _Other must
        // point to at least 40 readable bytes, and a null _Other faults here.
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.ev; the unused pointer may be anything, including null, because it is
    /// never read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lru(void* unused, std.ev* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.ew.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lrv(void* unused, std.ew* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.ey.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lrw(void* unused, std.ey* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.ez.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lrx(void* unused, std.ez* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fa.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lry(void* unused, std.fa* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fb.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lrz(void* unused, std.fb* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fc.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsa(void* unused, std.fc* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fe.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsb(void* unused, std.fe* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.ff.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsc(void* unused, std.ff* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fg.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsd(void* unused, std.fg* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fh.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lse(void* unused, std.fh* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fi.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsf(void* unused, std.fi* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fj.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsg(void* unused, std.fj* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fm.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsh(void* unused, std.fm* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fn.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsi(void* unused, std.fn* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fo.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsj(void* unused, std.fo* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fp.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsk(void* unused, std.fp* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fq.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsl(void* unused, std.fq* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fs.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsm(void* unused, std.fs* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.ft.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsn(void* unused, std.ft* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fu.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lso(void* unused, std.fu* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fv.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsp(void* unused, std.fv* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fw.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsq(void* unused, std.fw* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
    /// <summary>
    /// Non-zero test for std.fx; like the others, it reads the slot without changing it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool lsr(void* unused, std.fx* _Other)
    {
        return *(int*)((byte*)_Other + 36) != 0;
    }
}
