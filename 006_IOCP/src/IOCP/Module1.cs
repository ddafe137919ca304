/*
 * Provides low-level helpers that work on raw memory: vector, string-buffer, tree and iterator
 * wrappers that reach fields by fixed byte offsets, plus wrappers over the CRT time functions,
 * plist date and header decoding, and byte-order integer reads. The vector helpers share one
 * layout, with first, last and end pointers at offsets 4, 8 and 12 and an allocator at 16, so
 * PushBack, Reserve, Tidy and the size and capacity helpers must agree on it. The string-buffer
 * helpers share a pointer at offset 60, a state word at 64 and an allocator at 68.
 * StringBufGetState builds the state that StringBufInit stores, and StringBufTidy frees what
 * StringBufInit allocated. Many methods return their first argument so that calls can be chained.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using std.experimental;
using std.tr1;
using std.experimental.filesystem.v1;
using std.filesystem.v1;

namespace IOCP
{
	using size_t = System.UInt32;
	using time_t = System.Int64;

	internal partial class Module1
	{
		// ERROR_PIPE_CONNECTED: a client connected before the connect call was made
		private const int ErrorPipeConnected = 535;

		/// <summary>
		/// Returns nonzero when connected. The int at offset 4 of the notifier goes to zgm. A zero
		/// result still counts as connected when the last error is ErrorPipeConnected. Any other
		/// failure passes that same int to zeq with 0, and zero is returned.
		/// </summary>
		internal static unsafe int NotifierConnect(Notifier* notifier)
		{
			int connected = zgm(*(int*)((byte*)notifier + 4));
			if (connected == 0)
			{
				// GetLastError must be read right after the failed call, before any other API call
				// can overwrite the thread's last error.
				if ((int)GetLastError() == ErrorPipeConnected)
				{
					connected = 1;
				}
				else
				{
					zeq(*(int*)((byte*)notifier + 4), 0u);
				}
			}
			return connected;
		}

		/// <summary>
		/// Writes _C into _N consecutive chars starting at _S and returns _S. An _N of zero writes
		/// nothing.
		/// </summary>
		internal static unsafe char* wmemset(char* _S, char _C, uint _N)
		{
			for (char* p = _S; _N > 0u; p++, _N--)
			{
				*p = _C;
			}
			return _S;
		}

		/// <summary>
		/// Takes the count before the character, so it swaps them when forwarding to wmemset.
		/// </summary>
		internal static unsafe char* CharTraitsAssign(char* first, uint count, char ch)
		{
			return wmemset(first, ch, count);
		}

		internal static unsafe void DestroyIterator(std.mf* iterator)
		{
			slf((std.mi*)iterator);
		}

		internal static unsafe bool PipeIsValid(Pipe* pipe)
		{
			// Any value other than -1 in the first int of the pipe counts as valid.
			return *(int*)pipe != -1;
		}

		/// <summary>
		/// If count equals crw, sgx runs first. The fill from index 0 and the length update happen
		/// only when sgm returns true, and the length is set only after the characters are written.
		/// </summary>
		internal static unsafe std.cz* StringAssignFill(std.cz* str, uint count, char ch)
		{
			if (count == crw)
			{
				sgx(str);
			}
			if (sgm(str, count, false))
			{
				zgq(str, 0u, count, ch);
				sgl(str, count);
			}
			return str;
		}

		internal static unsafe std.mf* InitIterator(std.mf* iterator, char* ptr, std._Container_base12* container)
		{
			smc((std.mi*)iterator, ptr, container);
			return iterator;
		}

		internal static unsafe std.cz* StringCopyAssign(std.cz* str, std.cz* right)
		{
			return StringAssignCopy(str, right);
		}

		internal static unsafe std.ec* GetAllocator(std.cz* str, std.ec* result)
		{
			// Passes result and the address at offset 28 of the string to sge.
			sge(result, (std.ec*)((byte*)str + 28));
			return result;
		}

		internal static unsafe std.mk* InitIterator(std.mk* iterator)
		{
			sdr((std._Iterator_base12*)iterator);
			return iterator;
		}

		internal static unsafe std.cz* StringAssignCopy(std.cz* str, std.cz* right)
		{
			// Assigns through sfy from position 0 of right with count crw.
			return sfy(str, right, 0u, crw);
		}

		internal static unsafe std.ec* Forward(std.ec* value)
		{
			return value;
		}

		internal static unsafe std.cz* Forward(std.cz* value)
		{
			return value;
		}

		internal static unsafe bool AllocatorsNotEqual(std.ec* left, std.ec* right)
		{
			// AllocatorsEqual returns true for every pair, so this always returns false.
			return !AllocatorsEqual(left, right);
		}

		internal static unsafe void CheckIteratorRange(std.mf* iterator, char* ptr, uint count)
		{
		}

		internal static unsafe std.bsw* ReleaseIterator(std.bsw* result, std.mf* iterator)
		{
			// Destroys the iterator and hands back result unchanged.
			DestroyIterator(iterator);
			return result;
		}

		internal static unsafe bool AllocatorsEqual(std.ec* left, std.ec* right)
		{
			return true;
		}

		internal static unsafe std.mf* Advance(std.mf* iterator, int offset)
		{
			zhc((std.mi*)iterator, offset);
			return iterator;
		}

		internal static unsafe char* IteratorPointer(std.mf* iterator)
		{
			// The iterator keeps its raw char pointer at offset 8.
			return *(char**)((byte*)iterator + 8);
		}

		internal static double pow(double _X, int _Y)
		{
			return IntegerPower(_X, _Y);
		}

		internal static unsafe bool CharEqual(sbyte* left, sbyte* right)
		{
			return *left == *right;
		}

		internal static unsafe sbyte ToCharType(int* meta)
		{
			return (sbyte)*meta;
		}

		internal static unsafe int ToIntType(sbyte* ch)
		{
			// Casting through byte keeps every character non-negative. For example, an sbyte of -1
			// becomes 255 instead of -1.
			return (byte)*ch;
		}

		/// <summary>
		/// Returns meta unchanged unless it equals yhn(). In that case it returns 1 if yhn() is 0
		/// and returns 0 otherwise, so the result never equals yhn().
		/// </summary>
		internal static unsafe int NotEof(int* meta)
		{
			if (*meta != yhn())
			{
				return *meta;
			}
			return yhn() == 0 ? 1 : 0;
		}

		internal static unsafe void DestroyException(std.exception* exception)
		{
		}

		internal static unsafe int GmTime(tm* result, long* time)
		{
			// Returns the CRT error code, which is 0 on success, and fills result with UTC fields.
			return _gmtime64_s(result, time);
		}

		internal static unsafe tm* LocalTime(long* time)
		{
			return _localtime64(time);
		}

		internal static unsafe long MakeTime(tm* value)
		{
			return _mktime64(value);
		}

		internal static unsafe long Time(long* time)
		{
			return _time64(time);
		}

		internal static unsafe PlistDate* PlistDateConstruct(PlistDate* date)
		{
			// A newly constructed date holds the current time.
			PlistDateSetToNow(date);
			return date;
		}

		/// <summary>
		/// Time(null) only returns the current seconds, and the first 8 bytes of the date store
		/// them.
		/// </summary>
		internal static unsafe void PlistDateSetToNow(PlistDate* date)
		{
			*(long*)date = Time(null);
		}

		/// <summary>
		/// appleTime counts seconds from the plist reference point. The cast truncates toward zero,
		/// so an appleTime of 10.7 stores 978307210.
		/// </summary>
		internal static unsafe void PlistDateSetFromAppleTime(PlistDate* date, double appleTime)
		{
			// seconds between 1970-01-01 and 2001-01-01
			*(long*)date = (long)(978307200.0 + appleTime);
		}

		internal static unsafe void DestroyStringBuffer(std.ajr* stream)
		{
			// Both steps act on the member at offset 96: zkx runs first, then admz.
			zkx((std.ajr*)((byte*)stream + 96));
			admz((std.dl*)((byte*)stream + 96));
		}

		/// <summary>
		/// A low nibble below 15 is the count itself, with data one byte on: header 0xA3 gives
		/// count 3 and startOffset 1. A nibble of 15 means zjh reads the count from the next byte
		/// and writes startOffset, which is then increased by 2.
		/// </summary>
		internal static unsafe int PlistGetCount(Plist.PlistHelperData* d, int bytePosition, byte headerByte, int* startOffset)
		{
			byte headerCount = (byte)(headerByte & 15u);
			if (headerCount < 15)
			{
				*startOffset = 1;
				return headerCount;
			}
			int count = (int)zjh(d, bytePosition + 1, startOffset);
			*startOffset = *startOffset + 2;
			return count;
		}

		internal static unsafe std.aiy* MoveAssign(std.aiy* target, std.aiy* right)
		{
			MoveAssign((std.akj*)target, (std.akj*)zqi(right));
			return target;
		}

		/// <summary>
		/// If value points into the vector's own storage, its index is taken before Reserve, which
		/// may replace *first. The element is then read again at *first + index instead of through
		/// the old pointer.
		/// </summary>
		internal static unsafe void PushBack(std.aka* vector, int* value)
		{
			int** first = (int**)((byte*)vector + 4);
			int** last = (int**)((byte*)vector + 8);
			int** end = (int**)((byte*)vector + 12);
			if (Inside(vector, xpl(value)))
			{
				// Subtracting int pointers gives an element index, not a byte offset.
				uint index = (uint)(xpl(value) - *first);
				if (*last == *end)
				{
					Reserve(vector, 1u);
				}
				zlq(vector, *last, *last);
				zql((std.ako*)((byte*)vector + 16), *last, zqk(*first + index));
				*last += 1;
			}
			else
			{
				if (*last == *end)
				{
					Reserve(vector, 1u);
				}
				zlq(vector, *last, *last);
				zql((std.ako*)((byte*)vector + 16), *last, zqk(value));
				*last += 1;
			}
		}

		internal static unsafe uint VectorSize(std.aka* vector)
		{
			// The byte span between last and first, shifted right by 2, counts ints: a 40-byte
			// span gives 10. The pointers are read as 32-bit ints.
			return (uint)(*(int*)((byte*)vector + 8) - *(int*)((byte*)vector + 4) >> 2);
		}

		internal static unsafe std.ajs* MoveAssign(std.ajs* target, std.ajs* right)
		{
			zlt(target, zqm(right));
			return target;
		}

		/// <summary>
		/// Follows the same self-reference pattern as the int PushBack, with one-byte elements and
		/// xnk doing the reserve.
		/// </summary>
		internal static unsafe void PushBack(std.ajs* vector, byte* value)
		{
			byte** first = (byte**)((byte*)vector + 4);
			byte** last = (byte**)((byte*)vector + 8);
			byte** end = (byte**)((byte*)vector + 12);
			if (Inside(vector, zqn(value)))
			{
				uint index = (uint)(zqn(value) - *first);
				if (*last == *end)
				{
					xnk(vector, 1u);
				}
				xnz(vector, *last, *last);
				zqp((std.akr*)((byte*)vector + 16), *last, zqo(*first + index));
				*last += 1;
			}
			else
			{
				if (*last == *end)
				{
					xnk(vector, 1u);
				}
				xnz(vector, *last, *last);
				zqp((std.akr*)((byte*)vector + 16), *last, zqo(value));
				*last += 1;
			}
		}

		/// <summary>
		/// Elements are 4 bytes wide, so the byte difference is shifted right by 2 to get the
		/// index. A value at first+12 gives index 3 and is read again at *first + 12 after any
		/// growth.
		/// </summary>
		internal static unsafe void PushBack(std.ajc* vector, boost.any* value)
		{
			byte** first = (byte**)((byte*)vector + 4);
			byte** last = (byte**)((byte*)vector + 8);
			byte** end = (byte**)((byte*)vector + 12);
			if (yuj(vector, zqr(value)))
			{
				uint index = (uint)((byte*)zqr(value) - *first >> 2);
				if (*last == *end)
				{
					yuk(vector, 1u);
				}
				yul(vector, (boost.any*)*last, (boost.any*)*last);
				yve((std.aku*)((byte*)vector + 16), (boost.any*)*last, xaa((boost.any*)(*first + index * 4u)));
				*last += 4;
			}
			else
			{
				if (*last == *end)
				{
					yuk(vector, 1u);
				}
				yul(vector, (boost.any*)*last, (boost.any*)*last);
				yve((std.aku*)((byte*)vector + 16), (boost.any*)*last, xaa(value));
				*last += 4;
			}
		}

		internal static unsafe std.aiz* MoveAssign(std.aiz* target, std.aiz* right)
		{
			adwf((std.akk*)target, (std.akk*)zqs(right));
			return target;
		}

		/// <summary>
		/// Self-assignment leaves the vector untouched. The work depends on how the sizes compare.
		/// An empty right goes to zkr. If right fits in the current size, its elements are copied
		/// over and the tail is destroyed. If it fits in capacity, the existing slots are
		/// overwritten and the rest is built after last. Otherwise the old storage is freed and new
		/// storage is allocated through uwh.
		/// </summary>
		internal static unsafe std.ajt* CopyAssign(std.ajt* vector, std.ajt* right)
		{
			if (vector != right)
			{
				sbyte** first = (sbyte**)((byte*)vector + 4);
				sbyte** last = (sbyte**)((byte*)vector + 8);
				sbyte** end = (sbyte**)((byte*)vector + 12);
				sbyte** rightFirst = (sbyte**)((byte*)right + 4);
				sbyte** rightLast = (sbyte**)((byte*)right + 8);
				adkz((std._Container_base12*)vector);
				if (uur(right) == 0u)
				{
					zkr(vector);
				}
				else if (uur(right) <= uur(vector))
				{
					// newLast marks the end of the copied elements, and [newLast, last) is
					// destroyed before last is moved back.
					sbyte* newLast = zqu(*rightFirst, *rightLast, *first);
					uyd(vector, newLast, *last);
					*last = *first + uur(right);
				}
				else if (uur(right) <= VectorCapacity(vector))
				{
					// With size 3, capacity 8 and a right size of 5, middle is rightFirst+3. Three
					// elements are copied over and two are built after last.
					sbyte* middle = *rightFirst + uur(vector);
					zqu(*rightFirst, middle, *first);
					*last = wbm(vector, middle, *rightLast, *last);
				}
				else
				{
					if (*first != null)
					{
						uyd(vector, *first, *last);
						// Storage is released with its full capacity, end minus first, not its
						// size.
						sgj((std.dx*)((byte*)vector + 16), *first, (uint)(*end - *first));
					}
					if (uwh(vector, uur(right)))
					{
						*last = wbm(vector, *rightFirst, *rightLast, *first);
					}
				}
			}
			return vector;
		}

		internal static unsafe sbyte* VectorFirst(std.ajt* vector)
		{
			return *(sbyte**)((byte*)vector + 4);
		}

		internal static unsafe std.akl* Root(std.ajg* tree)
		{
			return RootOfHead(tree);
		}

		internal static unsafe bool IteratorNotEqual(std.ajm* iterator, std.ajm* right)
		{
			return !IteratorEqual(iterator, right);
		}

		/// <summary>
		/// Returns the next character without consuming it, or yhn() when nothing is readable. A
		/// null adnc(stream) gives yhn(). A position below adnf(stream) returns that character.
		/// Otherwise the read range is stretched to take in data written since it was set.
		/// </summary>
		internal static unsafe int StringBufUnderflow(std.akn* buffer)
		{
			std.dd* stream = (std.dd*)buffer;
			sbyte** seekHigh = (sbyte**)((byte*)buffer + 60);
			int state = *(int*)((byte*)buffer + 64);
			if (adnc(stream) == null)
			{
				return yhn();
			}
			if (adnc(stream) < adnf(stream))
			{
				return ToIntType(adnc(stream));
			}
			// State bit 4 is set when the mode lacks bit 1 (see StringBufGetState). With that bit
			// set, with no adne(stream), or with nothing past adnc(stream) in either adne or
			// seekHigh, there is nothing to read.
			if ((state & 4) != 0 || adne(stream) == null || (adne(stream) <= adnc(stream) && *seekHigh <= adnc(stream)))
			{
				return yhn();
			}
			// seekHigh only ever moves forward, so it tracks the furthest point written.
			if (*seekHigh < adne(stream))
			{
				*seekHigh = adne(stream);
			}
			adnh(stream, adnb(stream), adnc(stream), *seekHigh);
			return ToIntType(adnc(stream));
		}

		internal static unsafe std.amc* InitIterator(std.amc* iterator)
		{
			uwt((std.amd*)iterator);
			return iterator;
		}

		internal static unsafe std.amy* Dereference(std.amc* iterator)
		{
			return wro(iterator);
		}

		internal static unsafe std.akx* InitIterator(std.akx* iterator)
		{
			uva((std.ajf*)iterator);
			return iterator;
		}

		internal static unsafe std.akl* Dereference(std.akx* iterator)
		{
			return yuq(iterator);
		}

		internal static unsafe std.yp* MoveAssign(std.yp* target, std.yp* right)
		{
			wrf(target, wvm(right));
			return target;
		}

		internal static unsafe void PushBack(std.yp* vector, String* value)
		{
			byte** first = (byte**)((byte*)vector + 4);
			byte** last = (byte**)((byte*)vector + 8);
			byte** end = (byte**)((byte*)vector + 12);
			if (wuj(vector, zqw(value)))
			{
				uint index = (uint)((byte*)zqw(value) - *first >> 5);
				if (*last == *end)
				{
					wuk(vector, 1u);
				}
				ttc(vector, (String*)*last, (String*)*last);
				uau((std.zb*)((byte*)vector + 16), (String*)*last, (String*)(*first + index * 32u));
				*last += 32;
			}
			else
			{
				if (*last == *end)
				{
					wuk(vector, 1u);
				}
				ttc(vector, (String*)*last, (String*)*last);
				uas((std.zb*)((byte*)vector + 16), (String*)*last, value);
				*last += 32;
			}
		}

		internal static unsafe std.vh* PairConstruct(std.vh* pair, std.cp* first, std.cp* second)
		{
			zmj((std.vn*)pair, first, second);
			return pair;
		}

		internal static unsafe std.akj* MoveAssign(std.akj* target, std.akj* right)
		{
			zmn(target, zqx(right));
			return target;
		}

		internal static unsafe bool Inside(std.aka* vector, int* ptr)
		{
			return ptr < *(int**)((byte*)vector + 8) && *(int**)((byte*)vector + 4) <= ptr;
		}

		/// <summary>
		/// Comparing MaxSize - count against size avoids computing size + count, which could
		/// overflow. When the sum would exceed the maximum, zmv is called instead.
		/// </summary>
		internal static unsafe void Reserve(std.aka* vector, uint count)
		{
			uint size = VectorSize(vector);
			if (MaxSize(vector) - count < size)
			{
				zmv(vector);
			}
			else
			{
				size = size + count;
				if (size > Capacity(vector))
				{
					// Storage grows only when the new size is above capacity, and GrowTo chooses
					// the amount.
					zmo(vector, GrowTo(vector, size));
				}
			}
		}

		/// <summary>
		/// Destroys the elements, frees the storage, and then nulls all three pointers. A second
		/// call finds first null and does nothing.
		/// </summary>
		internal static unsafe void Tidy(std.aka* vector)
		{
			int** first = (int**)((byte*)vector + 4);
			int** last = (int**)((byte*)vector + 8);
			int** end = (int**)((byte*)vector + 12);
			if (*first != null)
			{
				adkz((std._Container_base12*)vector);
				DestroyRange(vector, *first, *last);
				Deallocate((std.ako*)((byte*)vector + 16), *first, (uint)(*end - *first));
			}
			*first = null;
			*last = null;
			*end = null;
		}

		internal static unsafe bool Empty(std.ajs* vector)
		{
			// The vector is empty exactly when first and last hold the same address.
			return *(int*)((byte*)vector + 4) == *(int*)((byte*)vector + 8);
		}

		internal static unsafe bool Inside(std.ajs* vector, byte* ptr)
		{
			return ptr < *(byte**)((byte*)vector + 8) && *(byte**)((byte*)vector + 4) <= ptr;
		}

		/// <summary>
		/// Uses the same overflow-safe check as the int Reserve, with uyc as the maximum and uye on
		/// failure.
		/// </summary>
		internal static unsafe void Reserve(std.ajt* vector, uint count)
		{
			uint size = uur(vector);
			if (uyc(vector) - count < size)
			{
				uye(vector);
			}
			else
			{
				size = size + count;
				if (size > VectorCapacity(vector))
				{
					znd(vector, GrowCapacity(vector, size));
				}
			}
		}

		internal static unsafe std.akl* RootOfHead(std.ajg* tree)
		{
			return uxx(*(std.akl**)((byte*)tree + 8));
		}

		internal static unsafe std.aji* InitIterator(std.aji* iterator, int* ptr, std._Container_base12* container)
		{
			usj((std.ajm*)iterator, ptr, container);
			return iterator;
		}

		internal static unsafe int* Dereference(std.aji* iterator)
		{
			return zkt((std.ajm*)iterator);
		}

		/// <summary>
		/// After znj runs on both iterators, they are equal when the words at offset 8 match.
		/// </summary>
		internal static unsafe bool IteratorEqual(std.ajm* iterator, std.ajm* right)
		{
			znj(iterator, right);
			return *(int*)((byte*)iterator + 8) == *(int*)((byte*)right + 8);
		}

		internal static unsafe byte* Dereference(std.ajj* iterator)
		{
			return uyi((std.ajl*)iterator);
		}

		/// <summary>
		/// State bit 1 is set only by StringBufInit when it allocates, so storage is freed only if
		/// the buffer owns it. The freed size runs from adnb(stream) to adni(stream), or to
		/// adnf(stream) when there is no adne(stream). Afterwards the pointers and seekHigh are
		/// null and bit 1 is cleared, so a second call frees nothing.
		/// </summary>
		internal static unsafe void StringBufTidy(std.akn* buffer)
		{
			std.dd* stream = (std.dd*)buffer;
			int* state = (int*)((byte*)buffer + 64);
			if ((*state & 1) != 0)
			{
				sbyte* end = adne(stream) != null ? adni(stream) : adnf(stream);
				sgj((std.dx*)((byte*)buffer + 68), adnb(stream), (uint)(end - adnb(stream)));
			}
			adnh(stream, null, null, null);
			adnk(stream, null, null);
			*(sbyte**)((byte*)buffer + 60) = null;
			*state = *state & ~1;
		}

		internal static unsafe std.amc* Increment(std.amc* iterator)
		{
			wup((std.amd*)iterator);
			return iterator;
		}

		internal static unsafe std.akx* Increment(std.akx* iterator)
		{
			uuv((std.ajf*)iterator);
			return iterator;
		}

		/// <summary>
		/// Stores the offset in the first 8 bytes, zeroes the 8 bytes at offset 8, and stores llq
		/// at offset 16.
		/// </summary>
		internal static unsafe std.dw* StreamPosConstruct(std.dw* position, long offset)
		{
			*(long*)position = offset;
			*(long*)((byte*)position + 8) = 0L;
			*(int*)((byte*)position + 16) = llq;
			return position;
		}

		internal static unsafe long StreamPosToOffset(std.dw* position)
		{
			// Adds the first field to the second, which is narrowed to int first.
			return *(long*)position + (int)*(long*)((byte*)position + 8);
		}

		internal static unsafe void DestroyIterator(std.ame* iterator)
		{
			urr((std.ajd*)iterator);
		}

		internal static unsafe uint Capacity(std.aka* vector)
		{
			return (uint)(*(int*)((byte*)vector + 12) - *(int*)((byte*)vector + 4) >> 2);
		}

		internal static unsafe uint MaxSize(std.aka* vector)
		{
			return MaxSize((std.ako*)((byte*)vector + 16));
		}

		internal static unsafe std.ako* GetAllocator(std.aka* vector, std.ako* result)
		{
			uvl(result, (std.ako*)((byte*)vector + 16));
			return result;
		}

		internal static unsafe void DestroyRange(std.aka* vector, int* first, int* last)
		{
			zri(first, last, (std.ako*)((byte*)vector + 16));
		}

		internal static unsafe uint GrowTo(std.aka* vector, uint count)
		{
			uint capacity = Capacity(vector);
			// Grows by half the current capacity: 10 becomes 15. If that would pass MaxSize, the
			// result drops to 0 and is then raised to count. A capacity of 0 yields count.
			capacity = MaxSize(vector) - capacity / 2u < capacity ? 0u : capacity + capacity / 2u;
			if (capacity < count)
			{
				capacity = count;
			}
			return capacity;
		}

		internal static unsafe void Deallocate(std.ako* allocator, int* ptr, uint count)
		{
			@delete((void*)ptr);
		}

		internal static unsafe std.akr* GetAllocator(std.ajs* vector, std.akr* result)
		{
			uvv(result, (std.akr*)((byte*)vector + 16));
			return result;
		}

		internal static unsafe std.aku* GetAllocator(std.ajc* vector, std.aku* result)
		{
			uwb(result, (std.aku*)((byte*)vector + 16));
			return result;
		}

		/// <summary>
		/// Follows the same self-reference pattern as the other PushBack overloads, with one-byte
		/// elements and the Reserve for this vector type.
		/// </summary>
		internal static unsafe void PushBack(std.ajt* vector, sbyte* value)
		{
			sbyte** first = (sbyte**)((byte*)vector + 4);
			sbyte** last = (sbyte**)((byte*)vector + 8);
			sbyte** end = (sbyte**)((byte*)vector + 12);
			if (Inside(vector, zrl(value)))
			{
				uint index = (uint)(zrl(value) - *first);
				if (*last == *end)
				{
					Reserve(vector, 1u);
				}
				waf(vector, *last, *last);
				zrm((std.dx*)((byte*)vector + 16), *last, zrd(*first + index));
				*last += 1;
			}
			else
			{
				if (*last == *end)
				{
					Reserve(vector, 1u);
				}
				waf(vector, *last, *last);
				zrm((std.dx*)((byte*)vector + 16), *last, zrd(value));
				*last += 1;
			}
		}

		internal static unsafe std.dx* GetAllocator(std.ajt* vector, std.dx* result)
		{
			sfx(result, (std.dx*)((byte*)vector + 16));
			return result;
		}

		internal static unsafe std.aja* Increment(std.aja* iterator)
		{
			uyu((std.ajb*)iterator);
			return iterator;
		}

		internal static unsafe std.aja* Advance(std.aja* iterator, int offset)
		{
			znx((std.ajb*)iterator, offset);
			return iterator;
		}

		internal static unsafe std.aji* Increment(std.aji* iterator)
		{
			zku((std.ajm*)iterator);
			return iterator;
		}

		internal static unsafe std.ajj* Increment(std.ajj* iterator)
		{
			uyx((std.ajl*)iterator);
			return iterator;
		}

		internal static unsafe std.ajj* Retreat(std.ajj* iterator, int offset)
		{
			return xog(iterator, -offset);
		}

		/// <summary>
		/// The buffer is allocated only for a nonzero count when bits 2 and 4 are not both set. Bit
		/// 4 clear gives a read range over the whole copy. Bit 2 clear gives a write range whose
		/// position is at the end when bit 16 is set, otherwise at the start. Bit 1 then marks the
		/// storage as owned.
		/// </summary>
		internal static unsafe void StringBufInit(std.akn* buffer, sbyte* ptr, uint count, int newState)
		{
			std.dd* stream = (std.dd*)buffer;
			sbyte** seekHigh = (sbyte**)((byte*)buffer + 60);
			int* state = (int*)((byte*)buffer + 64);
			*seekHigh = null;
			*state = newState;
			if (count != 0u && (*state & 6) != 6)
			{
				sbyte* data = sgy((std.dx*)((byte*)buffer + 68), count);
				sdn(data, ptr, count);
				*seekHigh = data + count;
				if ((*state & 4) == 0)
				{
					adnh(stream, data, data, data + count);
				}
				if ((*state & 2) == 0)
				{
					sbyte* next = (*state & 16) != 0 ? data + count : data;
					adnk(stream, data, next, data + count);
					// When no read range was set, a range from data with a null position and end
					// data is installed.
					if (adnc(stream) == null)
					{
						adnh(stream, data, null, data);
					}
				}
				*state = *state | 1;
			}
		}

		/// <summary>
		/// Maps mode bits to state bits: a missing 1 gives 4, a missing 2 gives 2, 8 stays 8, and 4
		/// becomes 16. Mode 1 gives 2, mode 3 gives 0, and mode 6 gives 4|16 = 20.
		/// </summary>
		internal static unsafe int StringBufGetState(std.akn* buffer, int mode)
		{
			int state = 0;
			if ((mode & 1) == 0)
			{
				state |= 4;
			}
			if ((mode & 2) == 0)
			{
				state |= 2;
			}
			if ((mode & 8) != 0)
			{
				state |= 8;
			}
			if ((mode & 4) != 0)
			{
				state |= 16;
			}
			return state;
		}

		internal static unsafe boost.any* Dereference(std.ame* iterator)
		{
			return uus((std.ajd*)iterator);
		}

		internal static unsafe std.ame* Increment(std.ame* iterator)
		{
			uut((std.ajd*)iterator);
			return iterator;
		}

		internal static unsafe std.ajp* InitIterator(std.ajp* iterator)
		{
			sdr((std._Iterator_base12*)iterator);
			return iterator;
		}

		internal static unsafe std.alj* GetAllocator(std.akj* tree, std.alj* result)
		{
			uxk(result, (std.alj*)((byte*)tree + 17));
			return result;
		}

		internal static unsafe int* Allocate(std.ako* allocator, uint count)
		{
			// The count goes to zro with null as the second argument.
			return zro(count, null);
		}

		internal static unsafe uint MaxSize(std.ako* allocator)
		{
			uint count = 1073741823u;
			// The test always picks count, since it is nonzero.
			return 0u < count ? count : 1u;
		}

		internal static unsafe std.alr* GetAllocator(std.akk* tree, std.alr* result)
		{
			uya(result, (std.alr*)((byte*)tree + 17));
			return result;
		}

		internal static unsafe bool Inside(std.ajt* vector, sbyte* ptr)
		{
			return ptr < *(sbyte**)((byte*)vector + 8) && *(sbyte**)((byte*)vector + 4) <= ptr;
		}

		internal static unsafe std.ame* InitIterator(std.ame* iterator, boost.any* ptr, std._Container_base12* container)
		{
			uvc((std.ajd*)iterator, ptr, container);
			return iterator;
		}

		internal static unsafe bool IteratorLess(std.ajm* iterator, std.ajm* right)
		{
			znj(iterator, right);
			// Compares the words at offset 8 as unsigned values, after znj runs on both iterators.
			return (uint)*(int*)((byte*)iterator + 8) < (uint)*(int*)((byte*)right + 8);
		}

		/// <summary>
		/// Uses square-and-multiply on the exponent's magnitude. For x=3 and y=5 (binary 101),
		/// result goes 3, then stays 3 while x becomes 9, and ends at 3*81 = 243. A negative y
		/// returns the reciprocal, so x=2 and y=-2 gives 0.25. A y of 0 returns 1.
		/// </summary>
		internal static double IntegerPower(double x, int y)
		{
			uint exponent = y >= 0 ? (uint)y : (uint)(-y);
			double result = 1d;
			while (true)
			{
				if ((exponent & 1u) != 0u)
				{
					result *= x;
				}
				exponent >>= 1;
				if (exponent == 0u)
				{
					break;
				}
				x *= x;
			}
			return y < 0 ? 1d / result : result;
		}

		/// <summary>
		/// Each AnyCastTo method forwards the operand to one adx helper and returns that helper's
		/// pointer unchanged.
		/// </summary>
		internal static unsafe std.aiz* AnyCastToDictionary(boost.any* operand)
		{
			return adxc(operand);
		}

		internal static unsafe std.ajc* AnyCastToArray(boost.any* operand)
		{
			return adxd(operand);
		}

		internal static unsafe std.ajt* AnyCastToData(boost.any* operand)
		{
			return adxe(operand);
		}

		internal static unsafe PlistDate* AnyCastToDate(boost.any* operand)
		{
			return adxf(operand);
		}

		internal static unsafe bool* AnyCastToBool(boost.any* operand)
		{
			return adxg(operand);
		}

		internal static unsafe int* AnyCastToInt(boost.any* operand)
		{
			return adxi(operand);
		}

		internal static unsafe long* AnyCastToInt64(boost.any* operand)
		{
			return adxj(operand);
		}

		internal static unsafe int* AnyCastToLong(boost.any* operand)
		{
			return adxk(operand);
		}

		internal static unsafe short* AnyCastToShort(boost.any* operand)
		{
			return adxl(operand);
		}

		internal static unsafe std.cp* AnyCastToString(boost.any* operand)
		{
			return adxm(operand);
		}

		internal static unsafe double* AnyCastToDouble(boost.any* operand)
		{
			return adxn(operand);
		}

		internal static unsafe float* AnyCastToFloat(boost.any* operand)
		{
			return adxo(operand);
		}

		internal static unsafe bool StringEqualsCString(sbyte* left, std.cp* right)
		{
			// The strings are equal when skm returns 0. The arguments are passed in reverse order.
			return skm(right, left) == 0;
		}

		/// <summary>
		/// Little-endian input is read from the last byte back to the first, so the first byte
		/// becomes least significant. Bytes 01 02 03 04 give 0x04030201 little-endian and
		/// 0x01020304 big-endian.
		/// </summary>
		internal static unsafe int BytesToInt32(byte* bytes, bool littleEndian)
		{
			int value = 0;
			if (littleEndian)
			{
				for (int i = 3; i >= 0; i--)
				{
					value = (value << 8) + bytes[i];
				}
			}
			else
			{
				for (uint i = 0u; i < 4u; i++)
				{
					value = (value << 8) + bytes[i];
				}
			}
			return value;
		}

		/// <summary>
		/// Works like BytesToInt32 over eight bytes, accumulating into a long.
		/// </summary>
		internal static unsafe long BytesToInt64(byte* bytes, bool littleEndian)
		{
			long value = 0L;
			if (littleEndian)
			{
				for (int i = 7; i >= 0; i--)
				{
					value = (value << 8) + bytes[i];
				}
			}
			else
			{
				for (uint i = 0u; i < 8u; i++)
				{
					value = (value << 8) + bytes[i];
				}
			}
			return value;
		}
	}
}
