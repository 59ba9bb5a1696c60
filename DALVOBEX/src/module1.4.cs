/*
 * Provides a set of predicates that each take an untyped first pointer and a pointer to one std
 * struct type, and report whether the 32-bit int stored 36 bytes into that struct is nonzero. None
 * of them reads the first pointer. The bodies differ only in the pointee type, so every one of
 * those types is assumed to hold an int at byte 36 and to span at least 40 bytes. Each call reads
 * the value fresh, writes nothing and keeps no state. The result is marshaled as a one-byte
 * boolean, which only matters when a method is called across a native boundary.
 */
using System.Runtime.InteropServices;

unsafe partial class Module1
{
	/// <summary>
	/// Reads through _Other without a null check, so the caller must pass a pointer to a live
	/// std.fy; __unnamed000 may be anything, including null, because it is never dereferenced.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lss(void* __unnamed000, std.fy* _Other)
	{
		// The cast to byte* before adding 36 makes the offset count bytes; adding 36 to an std.fy*
		// directly would step 36 whole structs instead.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lst(void* __unnamed000, std.fz* _Other)
	{
		// Example: if the four bytes at offsets 36 through 39 of the std.fz hold the int 1, the
		// result is true; if they hold 0, it is false.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lsu(void* __unnamed000, std.ga* _Other)
	{
		// The whole int is compared, not its low byte, so a stored 256, whose lowest byte is zero,
		// still yields true.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lsv(void* __unnamed000, std.gb* _Other)
	{
		// Negative values count as set: a stored -1 returns true just like 1, because the only
		// test is inequality with zero.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	/// <summary>
	/// U1 makes native callers receive a single byte, 1 for true and 0 for false, instead of the
	/// four-byte BOOL that a bool return is marshaled as by default.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lsw(void* __unnamed000, std.gd* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lsx(void* __unnamed000, std.ge* _Other)
	{
		// The value is read at call time rather than cached, so a change to the std.ge field
		// between two calls shows up in the second result.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lsy(void* __unnamed000, std.gf* _Other)
	{
		// Byte order does not affect the answer: a zero/nonzero test on the native-endian int
		// gives the same result either way.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lsz(void* __unnamed000, std.gh* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lta(void* __unnamed000, std.gi* _Other)
	{
		// Both extremes, int.MaxValue and int.MinValue, produce true; only an exact 0 in bytes 36
		// to 39 produces false.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltb(void* __unnamed000, std.gj* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltc(void* __unnamed000, std.gk* _Other)
	{
		// The std.gk instance is only read, so its contents are the same after the call as before
		// it.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltd(void* __unnamed000, std.gl* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lte(void* __unnamed000, std.gm* _Other)
	{
		// Because every variant uses the same offset, the same memory passed as std.gm here or as
		// any other listed type gives the same answer; the pointee type only changes what the
		// compiler accepts.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltf(void* __unnamed000, std.gn* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltg(void* __unnamed000, std.gp* _Other)
	{
		// Bytes outside 36 to 39 are never looked at, so other fields of the std.gp struct cannot
		// change the result.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lth(void* __unnamed000, std.gq* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lti(void* __unnamed000, std.gr* _Other)
	{
		// The method is static and touches no fields of Module1, so calls share nothing except the
		// memory behind _Other.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltj(void* __unnamed000, std.gs* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltk(void* __unnamed000, std.gt* _Other)
	{
		// A caller holding a managed std.gt must pin it or take its address in a fixed context
		// before passing the pointer, since the runtime can move unpinned objects.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltl(void* __unnamed000, std.gu* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltm(void* __unnamed000, std.gv* _Other)
	{
		// The load is a plain read with no volatile or interlocked semantics, so a value written
		// concurrently by another thread carries no ordering guarantee.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltn(void* __unnamed000, std.gw* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lto(void* __unnamed000, std.gx* _Other)
	{
		// Example: a stored 0x00010000 has both low bytes zero but is still nonzero as an int, so
		// the method returns true.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltp(void* __unnamed000, std.gy* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltq(void* __unnamed000, std.ha* _Other)
	{
		// The std.ha variant follows the same 40-byte minimum size as the others, because the int
		// read covers bytes 36 through 39.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltr(void* __unnamed000, std.hb* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lts(void* __unnamed000, std.hc* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltt(void* __unnamed000, std.hd* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltu(void* __unnamed000, std.he* _Other)
	{
		// internal limits direct callers to this assembly; native code can reach the method only
		// if some other code hands it out as a delegate or function pointer.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltv(void* __unnamed000, std.hf* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltw(void* __unnamed000, std.hg* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltx(void* __unnamed000, std.hh* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lty(void* __unnamed000, std.hi* _Other)
	{
		// In managed-to-managed calls the MarshalAs attribute has no effect and the method returns
		// an ordinary bool.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ltz(void* __unnamed000, std.hj* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lua(void* __unnamed000, std.hk* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lub(void* __unnamed000, std.hl* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool luc(void* __unnamed000, std.hm* _Other)
	{
		// Any caller-supplied first argument is accepted here as elsewhere, since the method never
		// reads it.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lud(void* __unnamed000, std.hn* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lue(void* __unnamed000, std.ho* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool luf(void* __unnamed000, std.hp* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lug(void* __unnamed000, std.hq* _Other)
	{
		// Example: a std.hq whose int at byte 36 is 0 gives false; setting that int to 5 and
		// calling again gives true.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool luh(void* __unnamed000, std.hr* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lui(void* __unnamed000, std.hs* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool luj(void* __unnamed000, std.ht* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool luk(void* __unnamed000, std.hu* _Other)
	{
		// Passing a pointer that does not point to the start of a std.hu shifts the read window,
		// so the result would come from whatever int lies 36 bytes past that address.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lul(void* __unnamed000, std.hv* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lum(void* __unnamed000, std.hw* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lun(void* __unnamed000, std.hx* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool luo(void* __unnamed000, std.hy* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lup(void* __unnamed000, std.hz* _Other)
	{
		// The std.hz variant repeats the same test; any int other than 0 at the offset is reported
		// as true.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool luq(void* __unnamed000, std.ia* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lur(void* __unnamed000, std.ib* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lus(void* __unnamed000, std.ic* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lut(void* __unnamed000, std.id* _Other)
	{
		// Nothing is allocated and no exceptions are thrown by the method's own code; any failure
		// can come only from reading an invalid address.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool luu(void* __unnamed000, std.ie* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool luv(void* __unnamed000, std.ig* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool luw(void* __unnamed000, std.ih* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lux(void* __unnamed000, std.ii* _Other)
	{
		// Example: bytes 36 to 39 holding 0xFF, 0xFF, 0xFF, 0xFF form -1 on any byte order and
		// give true.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool luy(void* __unnamed000, std.ij* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool luz(void* __unnamed000, std.ik* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lva(void* __unnamed000, std.il* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvb(void* __unnamed000, std.im* _Other)
	{
		// As with the others, the std.im pointer must stay valid for the duration of the call,
		// since the read goes straight to that memory.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvc(void* __unnamed000, std.io* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvd(void* __unnamed000, std.iq* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lve(void* __unnamed000, std.ir* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvf(void* __unnamed000, std.it* _Other)
	{
		// Only a single int is read, so the result cannot depend on a partially updated
		// neighbouring field.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvg(void* __unnamed000, std.iu* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvh(void* __unnamed000, std.ix* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvi(void* __unnamed000, std.iy* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvj(void* __unnamed000, std.iz* _Other)
	{
		// The std.iz variant accepts the same unused first pointer, keeping every method in this
		// set with the same two-pointer parameter shape.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvk(void* __unnamed000, std.ja* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvl(void* __unnamed000, std.jb* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvm(void* __unnamed000, std.jc* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvn(void* __unnamed000, std.jd* _Other)
	{
		// Example: a stored 2 and a stored 1 give the same true; the method reports only zero
		// versus nonzero, not the value.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvo(void* __unnamed000, std.jf* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvp(void* __unnamed000, std.jg* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvq(void* __unnamed000, std.jj* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvr(void* __unnamed000, std.jk* _Other)
	{
		// The std.jk pointer is taken as given: no bounds, type or alignment check is made before
		// the read.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvs(void* __unnamed000, std.jl* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvt(void* __unnamed000, std.jm* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvu(void* __unnamed000, std.jn* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvv(void* __unnamed000, std.jo* _Other)
	{
		// The std.jp variant, like the rest, reads once and returns at once, so it has no side
		// effects to order against other calls.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvw(void* __unnamed000, std.jp* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvx(void* __unnamed000, std.jq* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvy(void* __unnamed000, std.jr* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lvz(void* __unnamed000, std.js* _Other)
	{
		// For std.js the same offset of 36 bytes applies; if that type put its int elsewhere, this
		// variant would read a different field.
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lwa(void* __unnamed000, std.jw* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lwb(void* __unnamed000, std.jx* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lwc(void* __unnamed000, std.jy* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lwd(void* __unnamed000, std.jz* _Other)
	{
		return *(int*)((byte*)_Other + 36) != 0;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool lwe(void* __unnamed000, std.ka* _Other)
	{
		// The std.ka variant repeats the test once more: a nonzero int at bytes 36 to 39 gives
		// true, and a zero there gives false.
		return *(int*)((byte*)_Other + 36) != 0;
	}
}
