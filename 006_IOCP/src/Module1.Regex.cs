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
    internal static unsafe bool IsQuotedLiteral(std.tr1.asp* parser)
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
    internal static unsafe bool ParseControlEscape(std.tr1.asp* parser, sbyte escape)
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
    internal static unsafe bool ParseBellOrBackspaceEscape(std.tr1.asp* parser, sbyte escape)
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

    internal static unsafe void AddCharClass(std.tr1.ast* builder, short classMask)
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
    internal static unsafe void AddNode(std.tr1.ast* builder, std.tr1._Node_base* node)
    {
        vsb(builder, node);
        *(int*)((nint)(void*)builder + 4) = (int)(nint)node;
    }

    internal static unsafe std.tr1.asu* vzb(std.tr1.asu* _Arg)
    {
        var _End = _Arg;
        return _End;
    }

    internal static unsafe void DestroyNode(std.tr1.asu* _Ptr)
    {
        DeleteNode(_Ptr, 0u);
    }

    /// <summary>
    /// Destroys the node. Bit 1 of flags also frees its memory, after which the returned pointer
    /// must not be used. DestroyNode passes 0 and so only destroys.
    /// </summary>
    internal static unsafe void* DeleteNode(std.tr1.asu* node, uint flags)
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

    internal static unsafe std.tr1.asf* InitComparer(std.tr1.asf* comparer, std.tr1.asl* _Tr)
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
    internal static unsafe void ParseBracketName(std.tr1.asp* parser, std.tr1._Meta_type terminator)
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
            AddCharClass((std.tr1.ast*)((nint)(void*)parser + 24), value);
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
    internal static unsafe std.tr1._Prs_ret ParseEscape(std.tr1.asp* parser, [MarshalAs(UnmanagedType.U1)] bool inBrackets)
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
    internal static unsafe bool CharsMatch(std.tr1.asf* comparer, sbyte _E1, sbyte _E2)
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

    internal static unsafe std.tr1.atf* InitBufferNode(std.tr1.atf* node, uint _Len)
    {
        *(int*)node = (int)_Len;
        vyg((std.tr1.atb*)((nint)(void*)node + 4));
        return node;
    }

    /// <summary>
    /// Appends each byte in order. An empty range appends nothing.
    /// </summary>
    internal static unsafe void AppendBytes(std.tr1.atb* buffer, sbyte* _First, sbyte* _Last)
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
    internal static unsafe uint VectorCapacity(std.ajt* vector)
    {
        uint num = (uint)(*(int*)((nint)vector + 12) - *(int*)((nint)vector + 4));
        return num;
    }

    /// <summary>
    /// New capacity for a request of _Count: grow by half when that stays within uyc, otherwise 0,
    /// and never less than _Count. Capacity 10 gives 15, and a request for 20 then gives 20.
    /// </summary>
    internal static unsafe uint GrowCapacity(std.ajt* vector, uint _Count)
    {
        var num = VectorCapacity(vector);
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
        return wax(_First, _Last, _Dest, _Al, ValueTypeTag(_First), __Scalar_ptr_iterator_tag);
    }

    internal static unsafe sbyte* wap(sbyte* _Src)
    {
        var _Dest = _Src;
        return _Dest;
    }

    internal static unsafe void RotateRandomAccess(sbyte* _First, sbyte* _Mid, sbyte* _Last, std.random_access_iterator_tag tag)
    {
        Rotate(_First, _Mid, _Last, DistanceTypeTag(_First), ValueTypeTag(_First));
    }

    /// <summary>
    /// Returns a null pointer whose type only selects an overload. The value is never read.
    /// DistanceTypeTag, NonscalarPointerTag and ScalarPointerTag serve the same purpose.
    /// </summary>
    internal static unsafe sbyte* ValueTypeTag(sbyte* first)
    {
        return (sbyte*)0;
    }

    internal static unsafe std._Nonscalar_ptr_iterator_tag NonscalarPointerTag(std.ea* allocator, sbyte** pointer)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    internal static unsafe int* DistanceTypeTag(sbyte* first)
    {
        return (int*)0;
    }

    /// <summary>
    /// Rotates [_First, _Last) left so that _Mid becomes the first element, using one cycle of
    /// swaps per residue class. For 6 bytes with _Mid 2 past _First, the gcd is 2, so two cycles of
    /// 3 positions run.
    /// </summary>
    internal static unsafe void Rotate(sbyte* _First, sbyte* _Mid, sbyte* _Last, int* distanceTag, sbyte* valueTag)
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
                    Swap(ptr2, ptr4);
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
    internal static unsafe void AdvancePointer(sbyte** _Where, int _Off, std.random_access_iterator_tag tag)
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

    internal static unsafe void Swap(sbyte* _Left, sbyte* _Right)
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
        std._Scalar_ptr_iterator_tag __Scalar_ptr_iterator_tag = ScalarPointerTag(_First, _Dest);
        return wbt(_First, _Last, _Dest, _Al, __Scalar_ptr_iterator_tag);
    }

    internal static unsafe sbyte* wbs(sbyte* _First, sbyte* _Last, sbyte* _Dest, std.dx* _Al)
    {
        std._Scalar_ptr_iterator_tag __Scalar_ptr_iterator_tag = van(_First, _Dest);
        return wbu(_First, _Last, _Dest, _Al, __Scalar_ptr_iterator_tag);
    }

    internal static unsafe std._Scalar_ptr_iterator_tag ScalarPointerTag(sbyte* first, sbyte* dest)
    {
        return default(std._Scalar_ptr_iterator_tag);
    }
}
