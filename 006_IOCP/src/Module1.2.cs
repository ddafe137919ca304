using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

internal partial class Module1
{
    /// <summary>
    /// Reports whether the current character is a quoted literal and, if so, stores it in the value
    /// slot at offset 60 and advances. Under flag 4194304, any character that vvu rejects for class
    /// 263 counts, except '_'. Without that flag only . [ \ * | ^ $ count. Flag 8388608 adds ( ) +
    /// ? { }, and flag 16777216 adds " and /. On false nothing is stored or consumed.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool vyr(std.tr1.asp* parser)
    {
        int flags = *(int*)((nint)(void*)parser + 68);
        sbyte ch = *(sbyte*)((nint)(void*)parser + 62);
        // The first two clauses exclude each other on bit 4194304, so exactly one of them decides
        // the base set. The other two only widen it.
        bool isEscape =
            ((flags & 4194304) != 0 && !vvu(*(int*)((nint)(void*)parser + 52), ch, 263) && ch != 95)
            || ((flags & 4194304) == 0 && (ch == 46 || ch == 91 || ch == 92 || ch == 42 || ch == 124 || ch == 94 || ch == 36))
            || ((flags & 8388608) != 0 && (ch == 40 || ch == 41 || ch == 43 || ch == 63 || ch == 123 || ch == 125))
            || ((flags & 16777216) != 0 && (ch == 34 || ch == 47));
        if (!isEscape)
        {
            return false;
        }
        *(ushort*)((nint)(void*)parser + 60) = (ushort)ch;
        vtw(parser);
        return true;
    }

    /// <summary>
    /// Maps the control escapes f, n, r, t and v to codes 12, 10, 13, 9 and 11. Any other letter
    /// returns false and leaves offset 60 unchanged.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool vys(std.tr1.asp* parser, sbyte escape)
    {
        if (escape == 102)
        {
            *(short*)((nint)(void*)parser + 60) = 12;
        }
        else if (escape == 110)
        {
            *(short*)((nint)(void*)parser + 60) = 10;
        }
        else if (escape == 114)
        {
            *(short*)((nint)(void*)parser + 60) = 13;
        }
        else if (escape == 116)
        {
            *(short*)((nint)(void*)parser + 60) = 9;
        }
        else if (escape == 118)
        {
            *(short*)((nint)(void*)parser + 60) = 11;
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Maps a and b to codes 7 and 8. Any other letter returns false and leaves offset 60
    /// unchanged.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool vyt(std.tr1.asp* parser, sbyte escape)
    {
        if (escape == 97)
        {
            *(short*)((nint)(void*)parser + 60) = 7;
        }
        else if (escape == 98)
        {
            *(short*)((nint)(void*)parser + 60) = 8;
        }
        else
        {
            return false;
        }
        return true;
    }

    internal static unsafe void vyw(std.tr1.ast* builder, short classMask)
    {
        std.tr1.ate* ptr = (std.tr1.ate*)*(int*)((nint)(void*)builder + 4);
        vzn(builder, ptr, classMask, *(int*)((nint)(void*)builder + 16));
        if (fnp < adlq())
        {
            *(short*)((nint)(void*)ptr + 36) = (short)(*(short*)((nint)(void*)ptr + 36) | classMask);
        }
    }

    /// <summary>
    /// Links the node first and then makes it the current node at offset 4, so later additions
    /// attach after it.
    /// </summary>
    internal static unsafe void vyy(std.tr1.ast* builder, std.tr1._Node_base* node)
    {
        vsb(builder, node);
        *(int*)((nint)(void*)builder + 4) = (int)(nint)node;
    }

    internal static unsafe std.tr1.asu* vzb(std.tr1.asu* _Arg)
    {
        var _End = _Arg;
        return _End;
    }

    internal static unsafe void vze(std.tr1.asu* _Ptr)
    {
        vzf(_Ptr, 0u);
    }

    /// <summary>
    /// Destroys the node. Bit 1 of flags also frees its memory, after which the returned pointer
    /// must not be used. vze passes 0 and so only destroys.
    /// </summary>
    internal static unsafe void* vzf(std.tr1.asu* node, uint flags)
    {
        vvo(node);
        if ((flags & 1u) != 0u)
        {
            delete((void*)node);
        }
        return node;
    }

    internal static unsafe sbyte* vzh(std.aja* iterator)
    {
        return uyt((std.ajb*)iterator);
    }

    internal static unsafe std.tr1.asf* vzi(std.tr1.asf* comparer, std.tr1.asl* _Tr)
    {
        *(int*)comparer = (int)(nint)_Tr;
        return comparer;
    }

    internal static unsafe std.aja* urp(std.aja* iterator, sbyte* _Parg, std._Container_base12* _Pvector)
    {
        urq((std.ajb*)iterator, _Parg, _Pvector);
        return iterator;
    }

    /// <summary>
    /// Reads the name of a bracket expression up to the given terminator, records its start and
    /// length, and dispatches on the terminator. Running out of input raises an error chosen by the
    /// terminator: collate for '.', ctype for ':', and syntax otherwise.
    /// </summary>
    internal static unsafe void vzk(std.tr1.asp* parser, std.tr1._Meta_type terminator)
    {
        sbyte* ptr = (sbyte*)*(int*)parser;
        int num = 0;
        // A value of -1 at offset 64 marks end of input. num counts the characters consumed.
        while (*(int*)((nint)(void*)parser + 64) != -1 && *(int*)((nint)(void*)parser + 64) != (int)terminator)
        {
            vtw(parser);
            num++;
        }
        sbyte* end = (sbyte*)*(int*)parser;
        if (*(int*)((nint)(void*)parser + 64) == -1)
        {
            std.tr1.regex_constants.error_type obj;
            if (terminator == std.tr1._Meta_type._Meta_dot)
            {
                obj = std.tr1.regex_constants.error_type.error_collate;
            }
            else if (terminator == std.tr1._Meta_type._Meta_colon)
            {
                obj = std.tr1.regex_constants.error_type.error_ctype;
            }
            else
            {
                obj = std.tr1.regex_constants.error_type.error_syntax;
            }
            vrv(parser, obj);
        }
        else if (terminator == std.tr1._Meta_type._Meta_colon)
        {
            bool _icase = (int)vjb((std.tr1.regex_constants.syntax_option_type)(*(int*)((nint)(void*)parser + 56)), std.tr1.regex_constants.syntax_option_type.icase) != 0;
            short value = vyu(*(int*)((nint)(void*)parser + 52), ptr, end, _icase);
            // A class name that vyu does not recognize yields 0 and is reported as error_ctype.
            if (value == 0)
            {
                vrv(parser, std.tr1.regex_constants.error_type.error_ctype);
            }
            vyw((std.tr1.ast*)((nint)(void*)parser + 24), value);
        }
        else if (terminator == std.tr1._Meta_type._Meta_equal)
        {
            // An empty name between the delimiters is an error_collate.
            if (ptr == end)
            {
                vrv(parser, std.tr1.regex_constants.error_type.error_collate);
            }
            else
            {
                vzs((std.tr1.ast*)((nint)(void*)parser + 24), ptr, end, num);
            }
        }
        else if (terminator == std.tr1._Meta_type._Meta_dot)
        {
            if (ptr == end)
            {
                vrv(parser, std.tr1.regex_constants.error_type.error_collate);
            }
            else
            {
                vzt((std.tr1.ast*)((nint)(void*)parser + 24), ptr, end, num);
            }
        }
        // Consumes the terminator itself.
        vtw(parser);
    }

    /// <summary>
    /// Decides how an escape is parsed. Under flag 16384 a backslash stands for itself. Under flag
    /// 131072 a class escape yields a set. Otherwise vxb, then vxe, is tried, and neither matching
    /// gives _Prs_none.
    /// </summary>
    internal static unsafe std.tr1._Prs_ret vzl(std.tr1.asp* parser, [MarshalAs(UnmanagedType.U1)] bool inBrackets)
    {
        std.tr1._Prs_ret result;
        if ((*(int*)((nint)(void*)parser + 68) & 16384) != 0 && *(sbyte*)((nint)(void*)parser + 62) == 92)
        {
            *(short*)((nint)(void*)parser + 60) = 92;
            vtw(parser);
            result = std.tr1._Prs_ret._Prs_chr;
        }
        else if ((*(int*)((nint)(void*)parser + 68) & 131072) != 0 && vxc(parser, inBrackets))
        {
            result = std.tr1._Prs_ret._Prs_set;
        }
        else if (vxb(parser))
        {
            // A vxb match that leaves a nonzero value at offset 60 is reported as error_escape.
            if (*(ushort*)((nint)(void*)parser + 60) != 0)
            {
                vrv(parser, std.tr1.regex_constants.error_type.error_escape);
            }
            result = std.tr1._Prs_ret._Prs_chr;
        }
        else
        {
            result = vxe(parser) ? std.tr1._Prs_ret._Prs_chr : std.tr1._Prs_ret._Prs_none;
        }
        return result;
    }

    /// <summary>
    /// Two characters match when vvt maps both to the same value under the stored field.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool vzq(std.tr1.asf* comparer, sbyte _E1, sbyte _E2)
    {
        bool result = vvt(*(int*)comparer, _E1) == vvt(*(int*)comparer, _E2);
        return result;
    }

    internal static unsafe void vzt(std.tr1.ast* builder, sbyte* _First, sbyte* _Last, int size)
    {
        std.tr1.ate* current = (std.tr1.ate*)*(int*)((nint)(void*)builder + 4);
        var ptr = (std.tr1.atf**)((nint)(void*)current + 20);
        vzv(builder, _First, _Last, size, ptr);
    }

    internal static unsafe std.tr1.atf* vzy(std.tr1.atf* node, uint _Len)
    {
        *(int*)node = (int)_Len;
        vyg((std.tr1.atb*)((nint)(void*)node + 4));
        return node;
    }

    /// <summary>
    /// Appends each byte in order. An empty range appends nothing.
    /// </summary>
    internal static unsafe void waa(std.tr1.atb* buffer, sbyte* _First, sbyte* _Last)
    {
        while (_First != _Last)
        {
            var p = *_First;
            vvx(buffer, p);
            _First++;
        }
    }

    /// <summary>
    /// Capacity is the byte distance from the start pointer at offset 4 to the end-of-storage
    /// pointer at offset 12.
    /// </summary>
    internal static unsafe uint wad(std.ajt* vector)
    {
        uint num = (uint)(*(int*)((nint)vector + 12) - *(int*)((nint)vector + 4));
        return num;
    }

    /// <summary>
    /// New capacity for a request of _Count: grow by half when that stays within uyc, otherwise 0,
    /// and never less than _Count. Capacity 10 gives 15, and a request for 20 then gives 20.
    /// </summary>
    internal static unsafe uint wae(std.ajt* vector, uint _Count)
    {
        var num = wad(vector);
        uint value;
        // The check is written as a subtraction so that num + num/2 is never formed when it would
        // pass uyc. A result of 0 lets _Count decide.
        if (uyc(vector) - num / 2u < num)
        {
            value = 0u;
        }
        else
        {
            value = num + num / 2u;
        }
        num = value;
        if (num < _Count)
        {
            num = _Count;
        }
        return num;
    }

    internal static unsafe sbyte* wah(std.ajt* vector, sbyte* _First, sbyte* _Last, sbyte* _Ptr)
    {
        return wan(_First, _Last, _Ptr, (std.dx*)((nint)(void*)vector + 16));
    }

    internal static unsafe sbyte* wan(sbyte* _First, sbyte* _Last, sbyte* _Dest, std.dx* _Al)
    {
        std._Scalar_ptr_iterator_tag __Scalar_ptr_iterator_tag = van(_First, _Dest);
        return wax(_First, _Last, _Dest, _Al, waw(_First), __Scalar_ptr_iterator_tag);
    }

    internal static unsafe sbyte* wap(sbyte* _Src)
    {
        var _Dest = _Src;
        return _Dest;
    }

    internal static unsafe void waq(sbyte* _First, sbyte* _Mid, sbyte* _Last, std.random_access_iterator_tag tag)
    {
        wbb(_First, _Mid, _Last, wba(_First), waw(_First));
    }

    /// <summary>
    /// Returns a null pointer whose type only selects an overload. The value is never read. wba,
    /// way and adwg serve the same purpose.
    /// </summary>
    internal static unsafe sbyte* waw(sbyte* first)
    {
        return (sbyte*)0;
    }

    internal static unsafe std._Nonscalar_ptr_iterator_tag way(std.ea* allocator, sbyte** pointer)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    internal static unsafe int* wba(sbyte* first)
    {
        return (int*)0;
    }

    /// <summary>
    /// Rotates [_First, _Last) left so that _Mid becomes the first element, using one cycle of
    /// swaps per residue class. For 6 bytes with _Mid 2 past _First, the gcd is 2, so two cycles of
    /// 3 positions run.
    /// </summary>
    internal static unsafe void wbb(sbyte* _First, sbyte* _Mid, sbyte* _Last, int* distanceTag, sbyte* valueTag)
    {
        int num = (int)((nint)(void*)_Mid - (nint)(void*)_First);
        int i = (int)((nint)(void*)_Last - (nint)(void*)_First);
        int num2 = num;
        // Euclid's loop leaves i as gcd(total length, shift). With a shift of 0 the loop never
        // runs and i stays the full length.
        while (num2 != 0)
        {
            var num3 = i % num2;
            i = num2;
            num2 = num3;
        }
        // When the gcd equals the length (shift 0 or the whole range), nothing moves.
        if (i < (nint)(void*)_Last - (nint)(void*)_First)
        {
            for (; 0 < i; i--)
            {
                var ptr = _First + i;
                var ptr2 = ptr;
                sbyte* ptr3;
                // A cycle that would step exactly onto _Last wraps to _First instead.
                if (ptr2 + num == _Last)
                {
                    ptr3 = _First;
                }
                else
                {
                    ptr3 = ptr2 + num;
                }
                var ptr4 = ptr3;
                while (true)
                {
                    wbi(ptr2, ptr4);
                    ptr2 = ptr4;
                    // Steps forward by the shift, or wraps. For length 6, shift 2 and ptr4 at
                    // offset 5, the next offset is 2 - (6 - 5) = 1.
                    if (num < _Last - ptr4)
                    {
                        ptr4 = ptr4 + num;
                    }
                    else
                    {
                        ptr4 = _First + (num - (_Last - ptr4));
                    }
                    if (ptr4 == ptr)
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the stored pointer by _Off bytes. A negative _Off moves it back.
    /// </summary>
    internal static unsafe void wbd(sbyte** _Where, int _Off, std.random_access_iterator_tag tag)
    {
        int num = *(int*)_Where + _Off;
        *(int*)_Where = (int)num;
    }

    internal static unsafe std.ea* wbg(std.ea* allocator)
    {
        vop((std.eb*)allocator);
        return allocator;
    }

    internal static unsafe void wbh(std.dx* _Alval, sbyte* _Pdest, sbyte* _Src)
    {
        wbo(_Alval, _Pdest, wbn(_Src));
    }

    internal static unsafe void wbi(sbyte* _Left, sbyte* _Right)
    {
        sqn(_Left, _Right);
    }

    internal static unsafe sbyte* wbk(std.ajt* vector, sbyte* _First, sbyte* _Last, sbyte* _Ptr)
    {
        return wbq(_First, _Last, _Ptr, (std.dx*)((nint)(void*)vector + 16));
    }

    internal static unsafe sbyte* wbm(std.ajt* vector, sbyte* _First, sbyte* _Last, sbyte* _Ptr)
    {
        return wbs(_First, _Last, _Ptr, (std.dx*)((nint)(void*)vector + 16));
    }

    internal static unsafe sbyte* wbn(sbyte* _Arg)
    {
        sbyte* _Ptr = _Arg;
        return _Ptr;
    }

    internal static unsafe sbyte* wbq(sbyte* _First, sbyte* _Last, sbyte* _Dest, std.dx* _Al)
    {
        std._Scalar_ptr_iterator_tag __Scalar_ptr_iterator_tag = adwg(_First, _Dest);
        return wbt(_First, _Last, _Dest, _Al, __Scalar_ptr_iterator_tag);
    }

    internal static unsafe sbyte* wbs(sbyte* _First, sbyte* _Last, sbyte* _Dest, std.dx* _Al)
    {
        std._Scalar_ptr_iterator_tag __Scalar_ptr_iterator_tag = van(_First, _Dest);
        return wbu(_First, _Last, _Dest, _Al, __Scalar_ptr_iterator_tag);
    }

    internal static unsafe std._Scalar_ptr_iterator_tag adwg(sbyte* first, sbyte* dest)
    {
        return default(std._Scalar_ptr_iterator_tag);
    }

    internal static unsafe void wdm(EndPoint* endPoint, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)endPoint + 85) = value;
    }

    internal static unsafe void wfb(ClientDataHandler* handler)
    {
        wex((DataHandler*)handler);
    }

    internal static unsafe int wff(ClientDataHandler* handler, byte* buffer, int size, [MarshalAs(UnmanagedType.U1)] bool flag)
    {
        return 2;
    }

    /// <summary>
    /// Returns 1 when xjy reports a nonzero value for the handler's connection. Otherwise it drops
    /// one reference and returns 0 while references remain. The last one releases the endpoints and
    /// returns 1.
    /// </summary>
    internal static unsafe int wfh(ClientDataHandler* handler)
    {
        if (xjy(*(int*)((nint)(void*)handler + 8)) != 0)
        {
            return 1;
        }
        // The decrement happens inside this test, so each call that gets this far consumes one
        // reference.
        if (wid(xmc(*(int*)((nint)(void*)handler + 8))) > 0)
        {
            return 0;
        }
        // Only the endpoints at offsets 4 and 8 are passed to xlz. The one at offset 0 is left to
        // its owner. Either may be null and is then skipped.
        EndPoint* endPoint = wit(xmc(*(int*)((nint)(void*)handler + 8)));
        if (endPoint != null)
        {
            xlz(endPoint);
        }
        endPoint = wiu(xmc(*(int*)((nint)(void*)handler + 8)));
        if (endPoint != null)
        {
            xlz(endPoint);
        }
        return 1;
    }

    internal static unsafe char* wfi(std.cz* text)
    {
        return sgb(text);
    }

    internal static unsafe void wfo(CommandResponse* response)
    {
        shs((std.jq*)((nint)(void*)response + 4));
    }

    internal static unsafe int wfp(CommandResponse* response)
    {
        return *(int*)((nint)(void*)response + 0);
    }

    internal static unsafe int wfq(CommandResponse* response)
    {
        return (int)srd((std.kk*)((nint)(void*)response + 4));
    }

    internal static unsafe void wfs(CommandResponse* response, int value)
    {
        *(int*)((nint)(void*)response + 0) = value;
    }

    internal static unsafe long wfu(long* _Time)
    {
        return _time64(_Time);
    }

    /// <summary>
    /// Each getter and setter below addresses one byte at a fixed Connection offset. Getters treat
    /// any nonzero byte as true, and offsets must match the native layout.
    /// </summary>
    internal static unsafe void whg(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 16) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool whh(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 16) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool whi(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 17) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool whj(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 18) != 0;
    }

    internal static unsafe void whk(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 17) = value;
    }

    internal static unsafe void whl(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 18) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool whm(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 81) != 0;
    }

    internal static unsafe void whn(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 81) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool who(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 83) != 0;
    }

    internal static unsafe void whp(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 83) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool whq(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 84) != 0;
    }

    internal static unsafe void whr(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 84) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool whs(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 85) != 0;
    }

    internal static unsafe void wht(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 85) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool whu(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 86) != 0;
    }

    internal static unsafe void whv(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 86) = value;
    }

    internal static unsafe void whw(Connection* connection, int value)
    {
        *(int*)((nint)(void*)connection + 196) = value;
    }

    internal static unsafe int whx(Connection* connection)
    {
        return *(int*)((nint)(void*)connection + 196);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool why(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 87) != 0;
    }

    internal static unsafe void whz(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 87) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool wia(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 88) != 0;
    }

    internal static unsafe void wib(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 88) = value;
    }

    /// <summary>
    /// The reference count at offset 12 is changed by a plain read-modify-write, so threads that
    /// share a connection must serialize these calls.
    /// </summary>
    internal static unsafe void wic(Connection* connection)
    {
        int num = *(int*)((nint)(void*)connection + 12) + 1;
        *(int*)((nint)(void*)connection + 12) = (int)num;
    }

    /// <summary>
    /// Returns the count after decrementing. 0 means this was the last reference.
    /// </summary>
    internal static unsafe int wid(Connection* connection)
    {
        int num = *(int*)((nint)(void*)connection + 12) - 1;
        *(int*)((nint)(void*)connection + 12) = (int)num;
        return num;
    }

    internal static unsafe int wie(Connection* connection)
    {
        return *(int*)((nint)(void*)connection + 12);
    }

    /// <summary>
    /// Clearing the timestamp at offset 64 to 0 marks it unset. This always returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool wif(Connection* connection)
    {
        *(long*)((nint)(void*)connection + 64) = 0L;
        return true;
    }

    internal static unsafe void* wih(Connection* connection)
    {
        return (void*)*(int*)((nint)(void*)connection + 20);
    }

    internal static unsafe void wii(Connection* connection, void* value)
    {
        *(int*)((nint)(void*)connection + 20) = (int)(nint)value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool wil(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 56) != 0;
    }

    internal static unsafe void wim(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 56) = value;
    }

    internal static unsafe long win(Connection* connection)
    {
        return *(long*)((nint)(void*)connection + 64);
    }

    /// <summary>
    /// Stores the current time in seconds. _time64 with a null argument only returns the value.
    /// </summary>
    internal static unsafe void wio(Connection* connection)
    {
        *(long*)((nint)(void*)connection + 64) = wfu(null);
    }

    /// <summary>
    /// Endpoint pointers occupy 4-byte slots at offsets 0, 4 and 8, which fits a 32-bit layout.
    /// </summary>
    internal static unsafe void wip(Connection* connection, EndPoint* value)
    {
        *(int*)((nint)(void*)connection + 0) = (int)(nint)value;
    }

    internal static unsafe void wiq(Connection* connection, EndPoint* value)
    {
        *(int*)((nint)(void*)connection + 4) = (int)(nint)value;
    }

    internal static unsafe void wir(Connection* connection, EndPoint* value)
    {
        *(int*)((nint)(void*)connection + 8) = (int)(nint)value;
    }

    internal static unsafe EndPoint* wis(Connection* connection)
    {
        return (EndPoint*)*(int*)((nint)(void*)connection);
    }

    internal static unsafe EndPoint* wit(Connection* connection)
    {
        return (EndPoint*)*(int*)((nint)(void*)connection + 4);
    }

    internal static unsafe EndPoint* wiu(Connection* connection)
    {
        return (EndPoint*)*(int*)((nint)(void*)connection + 8);
    }

    internal static unsafe void wiv(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 72) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool wiw(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 72) != 0;
    }

    internal static unsafe void wix(Connection* connection, int value)
    {
        *(int*)((nint)(void*)connection + 76) = value;
    }

    internal static unsafe int wiy(Connection* connection)
    {
        return *(int*)((nint)(void*)connection + 76);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool wiz(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 82) != 0;
    }

    internal static unsafe void wja(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 82) = value;
    }

    internal static unsafe void wjb(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 80) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool wjc(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 80) != 0;
    }

    internal static unsafe void wjh(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 156) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool wji(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 156) != 0;
    }

    internal static unsafe void wjl(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 192) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool wjm(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 192) != 0;
    }

    internal static unsafe void wjs(ConnectionInfo* info, int value)
    {
        *(int*)((nint)(void*)info + 160) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool wjt(ConnectionInfo* info)
    {
        return *(byte*)((nint)(void*)info + 176) != 0;
    }

    internal static unsafe void wju(ConnectionInfo* info, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)info + 176) = value;
    }

    internal static unsafe void wjy(ConnectionInfo* info, int value)
    {
        *(int*)((nint)(void*)info + 164) = value;
    }

    internal static unsafe void wka(ConnectionInfo* info, int value)
    {
        *(int*)((nint)(void*)info + 168) = value;
    }

    internal static unsafe void wkb(ConnectionInfo* info, int value)
    {
        *(int*)((nint)(void*)info + 172) = value;
    }

    internal static unsafe int wkc(ConnectionInfo* info)
    {
        return *(int*)((nint)(void*)info + 168);
    }

    internal static unsafe int wkd(ConnectionInfo* info)
    {
        return *(int*)((nint)(void*)info + 172);
    }

    /// <summary>
    /// A null content pointer is the empty state.
    /// </summary>
    internal static unsafe boost.any* urj(boost.any* any)
    {
        *(int*)((nint)(void*)any + 0) = 0;
        return any;
    }

    /// <summary>
    /// Moves the content pointer and empties the source, so only one any ever owns the placeholder.
    /// </summary>
    internal static unsafe boost.any* advz(boost.any* any, boost.any* other)
    {
        *(int*)((nint)(void*)any + 0) = *(int*)((nint)(void*)other);
        *(int*)((nint)(void*)other + 0) = 0;
        return any;
    }

    internal static unsafe boost.any* wnh(boost.any* any, boost.any* rhs)
    {
        wvf((boost.any.placeholder**)any, (boost.any.placeholder**)rhs);
        return any;
    }

    internal static unsafe void wni(std.aiw* list)
    {
        woq((std.akh*)list);
    }

    internal static unsafe void wnj(std.aix* list)
    {
        wov((std.aki*)list);
    }

    internal static unsafe void wnk(std.aiy* list)
    {
        wpa((std.akj*)list);
    }

    /// <summary>
    /// Tears down the four members at offsets 0, 20, 40 and 60, which are 20 bytes apart.
    /// </summary>
    internal static unsafe void wnl(DataSet* dataSet)
    {
        snq((std.kk*)dataSet);
        wor((std.akh*)((nint)(void*)dataSet + 20));
        wow((std.aki*)((nint)(void*)dataSet + 40));
        wpb((std.akj*)((nint)(void*)dataSet + 60));
    }

    internal static unsafe void wnt(std.ayc* set)
    {
        wnv((std.aye*)set);
    }

    internal static unsafe void wnu(std.ayd* set)
    {
        wnw((std.ayf*)set);
    }

    internal static unsafe void wnv(std.aye* set)
    {
        wnx((std.aly*)set);
    }

    internal static unsafe void wnx(std.aly* set)
    {
        uwq((std.alz*)set);
    }

    internal static unsafe void wnz(std.ayg* set)
    {
        wob((std.ayi*)set);
    }

    internal static unsafe void woa(std.ayh* set)
    {
        woc((std.ayj*)set);
    }

    internal static unsafe void wob(std.ayi* set)
    {
        wod((std.ama*)set);
    }

    internal static unsafe void wod(std.ama* set)
    {
        uws((std.amb*)set);
    }

    internal static unsafe int woe(DataSet* dataSet)
    {
        return (int)srd((std.kk*)dataSet);
    }

    [SpecialName]
    internal static unsafe std.aiw* won(std.aiw* list, std.aiw* _Right)
    {
        wpv((std.akh*)list, (std.akh*)_Right);
        return list;
    }

    internal static unsafe std.aiw* woo(std.aiw* list, std.aiw* _Right)
    {
        wpw((std.akh*)list, (std.akh*)_Right);
        return list;
    }

    /// <summary>
    /// Empties the container. wpz is called with the storage pointer before it is overwritten, and
    /// then the three pointers are reset to the value at offset 8 and the count at offset 12 to
    /// zero. wow and wpb repeat the same steps for their list types.
    /// </summary>
    internal static unsafe void wor(std.akh* list)
    {
        wqd(list, list, 0);
        wpz(list, *(int*)wqc(list));
        *(int*)wqc(list) = *(int*)((nint)(void*)list + 8);
        *(int*)wqa(list) = *(int*)((nint)(void*)list + 8);
        *(int*)wqb(list) = *(int*)((nint)(void*)list + 8);
        *(int*)((nint)(void*)list + 12) = 0;
    }

    [SpecialName]
    internal static unsafe std.aix* wos(std.aix* list, std.aix* _Right)
    {
        wqh((std.aki*)list, (std.aki*)_Right);
        return list;
    }

    internal static unsafe std.aix* wot(std.aix* list, std.aix* _Right)
    {
        wqi((std.aki*)list, (std.aki*)_Right);
        return list;
    }

    internal static unsafe void wow(std.aki* list)
    {
        wqp(list, list, 0);
        wql(list, *(int*)wqo(list));
        *(int*)wqo(list) = *(int*)((nint)(void*)list + 8);
        *(int*)wqm(list) = *(int*)((nint)(void*)list + 8);
        *(int*)wqn(list) = *(int*)((nint)(void*)list + 8);
        *(int*)((nint)(void*)list + 12) = 0;
    }

    [SpecialName]
    internal static unsafe std.aiy* wox(std.aiy* list, std.aiy* _Right)
    {
        wqt((std.akj*)list, (std.akj*)_Right);
        return list;
    }

    internal static unsafe std.aiy* woy(std.aiy* list, std.aiy* _Right)
    {
        wqu((std.akj*)list, (std.akj*)_Right);
        return list;
    }

    internal static unsafe void wpb(std.akj* list)
    {
        wrb(list, list, 0);
        wqx(list, *(int*)wra(list));
        *(int*)wra(list) = *(int*)((nint)(void*)list + 8);
        *(int*)wqy(list) = *(int*)((nint)(void*)list + 8);
        *(int*)wqz(list) = *(int*)((nint)(void*)list + 8);
        *(int*)((nint)(void*)list + 12) = 0;
    }

    internal static unsafe std.ayc* wpc(std.ayc* set)
    {
        wrg((std.aye*)set);
        return set;
    }

    /// <summary>
    /// Copies the right set's ordering state and the byte flag at offset 12. wpf does the same for
    /// its set type.
    /// </summary>
    internal static unsafe std.ayc* wpd(std.ayc* set, std.ayc* _Right)
    {
        wpj((std.aly*)set, wvn((std.aly*)_Right));
        *(byte*)((nint)(void*)set + 12) = *(byte*)sru((bool*)((nint)(void*)_Right + 12));
        return set;
    }

    internal static unsafe std.ayg* wpe(std.ayg* set)
    {
        wrk((std.ayi*)set);
        return set;
    }

    internal static unsafe std.ayg* wpf(std.ayg* set, std.ayg* _Right)
    {
        wpk((std.ama*)set, wvo((std.ama*)_Right));
        *(byte*)((nint)(void*)set + 12) = *(byte*)sru((bool*)((nint)(void*)_Right + 12));
        return set;
    }
}
