/*
 * Reads and writes one pointer-sized slot at byte offset 36 inside many distinct native struct
 * types, each passed in as a raw pointer. Each setter stores a caller-supplied pointer into that
 * slot, and the test that follows it for the same struct type reports whether the slot holds the
 * struct's own address. A setter call followed by its test therefore returns true only when the
 * stored pointer equals the struct pointer itself. A second group ignores its first argument and
 * reports only whether the slot in its other struct is non-null.
 */
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// Returns true when the pointer stored 36 bytes into the struct at r is r itself. For example,
    /// with r at address 0x1000 the slot at 0x1024 is read and compared with 0x1000. The bool is
    /// marshalled as a single byte (U1) for native callers rather than as a four-byte value.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kqv(std.kb * r) { 
        // The pointer is cast to byte* so that the offset counts bytes. Adding 36 to a std.kb*
        // directly would advance by 36 whole structs instead.
        return *(void**)((byte*)r + 36) == r;
    }
    /// <summary>
    /// Stores _Ptr into the offset-36 slot of a std.kc without reading or checking either pointer.
    /// Passing r itself as _Ptr, after a cast, is what makes kqx return true afterwards.
    /// </summary>
    internal static unsafe void kqw(std.kc * r, std.ol * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    /// <summary>
    /// Applies the same self-address comparison as kqv to std.kc. It reads the slot that kqw
    /// writes, so the two form a set/test pair over one field. A null slot gives false for any
    /// non-null r. A null r is not checked, so the read goes to address 36.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kqx(std.kc * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    /// <summary>
    /// The typed _Ptr parameter (std.om*) is only converted to void* before the store. The slot
    /// keeps no record of which type was written, so the test below compares addresses alone.
    /// </summary>
    internal static unsafe void kqy(std.kd * r, std.om * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    /// <summary>
    /// Returns false whenever the slot points anywhere other than this exact std.kd, including at
    /// another std.kd instance with identical contents.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kqz(std.kd * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    /// <summary>
    /// Writing twice replaces the earlier value, so only the last setter call before krb decides
    /// its result.
    /// </summary>
    internal static unsafe void kra(std.ke * r, std.oo * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool krb(std.ke * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    /// <summary>
    /// Like every setter here, this one neither reads the slot first nor returns anything. The
    /// caller cannot learn from this call what the slot held before.
    /// </summary>
    internal static unsafe void krc(std.kf * r, std.op * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    /// <summary>
    /// Reads the slot fresh on each call, and nothing is cached in Module1. A write made through
    /// another pointer to the same std.kf between calls changes the answer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool krd(std.kf * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kre(std.kg * r, std.oq * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool krf(std.kg * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    /// <summary>
    /// Module1 holds no fields in this file. Each of these static methods works only on memory the
    /// caller passes, so no call order between different structs matters.
    /// </summary>
    internal static unsafe void krg(std.kh * r, std.os * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool krh(std.kh * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kri(std.ki * r, std.ot * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool krj(std.ki * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void krk(std.kj * r, std.ou * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool krl(std.kj * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void krm(std.kk * r, std.ov * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool krn(std.kk * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kro(std.kl * r, std.ow * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool krp(std.kl * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void krq(std.km * r, std.ox * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool krr(std.km * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    /// <summary>
    /// The offset 36 is written out in every method. If a struct's layout moves that field, its
    /// setter and its test must change together, or the test will read a slot the setter never
    /// wrote.
    /// </summary>
    internal static unsafe void krs(std.kn * r, std.oy * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool krt(std.kn * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kru(std.ko * r, std.oz * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool krv(std.ko * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void krw(std.kp * r, std.pa * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool krx(std.kp * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kry(std.kq * r, std.pb * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool krz(std.kq * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void ksa(std.kr * r, std.pc * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ksb(std.kr * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void ksc(std.ks * r, std.pd * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ksd(std.ks * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kse(std.kt * r, std.pe * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ksf(std.kt * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    /// <summary>
    /// Pairs continue one struct type at a time. The parameter types decide which pair applies,
    /// while the body is the same for each.
    /// </summary>
    internal static unsafe void ksg(std.kv * r, std.pg * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ksh(std.kv * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void ksi(std.kw * r, std.ph * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ksj(std.kw * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void ksk(std.kx * r, std.pi * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ksl(std.kx * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    /// <summary>
    /// The _Ptr type (std.po) differs from the struct type (std.ld), so storing the struct's own
    /// address here needs an explicit pointer cast by the caller.
    /// </summary>
    internal static unsafe void ksm(std.ld * r, std.po * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ksn(std.ld * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kso(std.le * r, std.pp * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ksp(std.le * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void ksq(std.lf * r, std.pq * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ksr(std.lf * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kss(std.li * r, std.pt * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kst(std.li * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void ksu(std.lj * r, std.pu * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ksv(std.lj * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void ksw(std.lk * r, std.pv * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ksx(std.lk * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void ksy(std.ll * r, std.pw * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ksz(std.ll * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kta(std.lm * r, std.px * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ktb(std.lm * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    /// <summary>
    /// Trace: after ktc(p, (std.qc*)p), ktd(p) returns true. After ktc(p, null), ktd(p) returns
    /// false for any non-null p.
    /// </summary>
    internal static unsafe void ktc(std.lr * r, std.qc * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ktd(std.lr * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kte(std.lt * r, std.qe * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ktf(std.lt * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void ktg(std.lu * r, std.qf * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kth(std.lu * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kti(std.lv * r, std.qg * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ktj(std.lv * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void ktk(std.lz * r, std.qk * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ktl(std.lz * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void ktm(std.ma * r, std.ql * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ktn(std.ma * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kto(std.me * r, std.qp * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ktp(std.me * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    /// <summary>
    /// Setter for std.mh. It follows the same store-only pattern, with std.qs as the pointee type.
    /// </summary>
    internal static unsafe void ktq(std.mh * r, std.qs * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ktr(std.mh * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kts(std.mj * r, std.qu * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ktt(std.mj * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void ktu(std.ml * r, std.qw * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ktv(std.ml * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void ktw(std.mm * r, std.qx * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ktx(std.mm * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kty(std.mo * r, std.qz * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ktz(std.mo * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    internal static unsafe void kua(std.mp * r, std.ra * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kub(std.mp * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    /// <summary>
    /// Setter for std.mt. It is paired with kud below, which compares the same slot against the
    /// std.mt address.
    /// </summary>
    internal static unsafe void kuc(std.mt * r, std.rf * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kud(std.mt * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    /// <summary>
    /// The last setter in this file, for std.mu. The slot it writes is read by kuf.
    /// </summary>
    internal static unsafe void kue(std.mu * r, std.rg * _Ptr) { 
        *(void**)((byte*)r + 36) = _Ptr;
    }
    /// <summary>
    /// The last self-address test. Because the comparison is an exact address match, a slot
    /// pointing one byte past r or to a copy of *r still gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kuf(std.mu * r) { 
        return *(void**)((byte*)r + 36) == r;
    }
    /// <summary>
    /// Asks a different question from the tests above: it checks only whether the slot in _Other is
    /// non-null. The first parameter is never read, so any value, including null, may be passed for
    /// it. _Other must point to readable memory at least 36 bytes plus one pointer long.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kug(void * __unnamed000, std.er * _Other) { 
        // The test uses != null rather than comparing with a struct address. A self-pointing slot,
        // a pointer to elsewhere, and even an uninitialized nonzero value all give true. Only an
        // all-zero slot gives false.
        return *(void**)((byte*)_Other + 36) != null;
    }
    /// <summary>
    /// Same non-null test for std.es. The unnamed first argument is again ignored, so the result
    /// depends only on _Other.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kuh(void * __unnamed000, std.es * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kui(void * __unnamed000, std.et * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kuj(void * __unnamed000, std.ev * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kuk(void * __unnamed000, std.ew * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kul(void * __unnamed000, std.ex * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kum(void * __unnamed000, std.ey * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kun(void * __unnamed000, std.ez * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kuo(void * __unnamed000, std.fa * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    /// <summary>
    /// Returns true for any nonzero bit pattern in the slot. A struct whose memory was never zeroed
    /// can report true even though no pointer was stored in it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kup(void * __unnamed000, std.fc * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kuq(void * __unnamed000, std.fd * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kur(void * __unnamed000, std.fe * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kus(void * __unnamed000, std.fh * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kut(void * __unnamed000, std.fi * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kuu(void * __unnamed000, std.fk * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kuv(void * __unnamed000, std.fl * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kuw(void * __unnamed000, std.fm * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kux(void * __unnamed000, std.fn * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kuy(void * __unnamed000, std.fo * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kuz(void * __unnamed000, std.fq * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    /// <summary>
    /// The read size follows the process: a 32-bit process reads 4 bytes at offsets 36 to 39, and a
    /// 64-bit process reads 8 bytes at offsets 36 to 43.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kva(void * __unnamed000, std.fr * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvb(void * __unnamed000, std.fs * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvc(void * __unnamed000, std.ft * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvd(void * __unnamed000, std.fu * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kve(void * __unnamed000, std.fw * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvf(void * __unnamed000, std.fx * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvg(void * __unnamed000, std.fy * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvh(void * __unnamed000, std.fz * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    /// <summary>
    /// For std.ga, _Other therefore needs at least 40 readable bytes in a 32-bit process, or 44 in
    /// a 64-bit one, measured from its start.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvi(void * __unnamed000, std.ga * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvj(void * __unnamed000, std.gb * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvk(void * __unnamed000, std.gc * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvl(void * __unnamed000, std.gd * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvm(void * __unnamed000, std.ge * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvn(void * __unnamed000, std.gf * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvo(void * __unnamed000, std.gg * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvp(void * __unnamed000, std.gh * _Other) { 
        return *(void**)((byte*)_Other + 36) != null;
    }
    /// <summary>
    /// The last non-null test, for std.gi. Like the rest of its group, it reads without writing, so
    /// calling it any number of times leaves the struct unchanged.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool kvq(void * __unnamed000, std.gi * _Other) { 
        // The result is marshalled as one byte, matching the U1 attribute, like every other bool
        // returned in this file.
        return *(void**)((byte*)_Other + 36) != null;
    }
}
