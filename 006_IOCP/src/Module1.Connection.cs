using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

internal partial class Module1
{
    internal static unsafe void SetEndPointFlag85(EndPoint* endPoint, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)endPoint + 85) = value;
    }

    internal static unsafe void DestroyClientDataHandler(ClientDataHandler* handler)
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
    internal static unsafe int ReleaseClientConnection(ClientDataHandler* handler)
    {
        if (xjy(*(int*)((nint)(void*)handler + 8)) != 0)
        {
            return 1;
        }
        // The decrement happens inside this test, so each call that gets this far consumes one
        // reference.
        if (ReleaseConnectionReference(xmc(*(int*)((nint)(void*)handler + 8))) > 0)
        {
            return 0;
        }
        // Only the endpoints at offsets 4 and 8 are passed to xlz. The one at offset 0 is left to
        // its owner. Either may be null and is then skipped.
        EndPoint* endPoint = GetConnectionEndPoint4(xmc(*(int*)((nint)(void*)handler + 8)));
        if (endPoint != null)
        {
            xlz(endPoint);
        }
        endPoint = GetConnectionEndPoint8(xmc(*(int*)((nint)(void*)handler + 8)));
        if (endPoint != null)
        {
            xlz(endPoint);
        }
        return 1;
    }

    internal static unsafe char* StringData(std.cz* text)
    {
        return sgb(text);
    }

    internal static unsafe void wfo(CommandResponse* response)
    {
        shs((std.jq*)((nint)(void*)response + 4));
    }

    internal static unsafe int GetCommandResponseValue0(CommandResponse* response)
    {
        return *(int*)((nint)(void*)response + 0);
    }

    internal static unsafe int GetCommandResponseCount(CommandResponse* response)
    {
        return (int)srd((std.kk*)((nint)(void*)response + 4));
    }

    internal static unsafe void SetCommandResponseValue0(CommandResponse* response, int value)
    {
        *(int*)((nint)(void*)response + 0) = value;
    }

    internal static unsafe long Time64(long* _Time)
    {
        return _time64(_Time);
    }

    /// <summary>
    /// Each getter and setter below addresses one byte at a fixed Connection offset. Getters treat
    /// any nonzero byte as true, and offsets must match the native layout.
    /// </summary>
    internal static unsafe void SetConnectionFlag16(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 16) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag16(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 16) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag17(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 17) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag18(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 18) != 0;
    }

    internal static unsafe void SetConnectionFlag17(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 17) = value;
    }

    internal static unsafe void SetConnectionFlag18(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 18) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag81(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 81) != 0;
    }

    internal static unsafe void SetConnectionFlag81(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 81) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag83(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 83) != 0;
    }

    internal static unsafe void SetConnectionFlag83(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 83) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag84(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 84) != 0;
    }

    internal static unsafe void SetConnectionFlag84(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 84) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag85(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 85) != 0;
    }

    internal static unsafe void SetConnectionFlag85(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 85) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag86(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 86) != 0;
    }

    internal static unsafe void SetConnectionFlag86(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 86) = value;
    }

    internal static unsafe void SetConnectionValue196(Connection* connection, int value)
    {
        *(int*)((nint)(void*)connection + 196) = value;
    }

    internal static unsafe int GetConnectionValue196(Connection* connection)
    {
        return *(int*)((nint)(void*)connection + 196);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag87(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 87) != 0;
    }

    internal static unsafe void SetConnectionFlag87(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 87) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag88(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 88) != 0;
    }

    internal static unsafe void SetConnectionFlag88(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 88) = value;
    }

    /// <summary>
    /// The reference count at offset 12 is changed by a plain read-modify-write, so threads that
    /// share a connection must serialize these calls.
    /// </summary>
    internal static unsafe void AddConnectionReference(Connection* connection)
    {
        int num = *(int*)((nint)(void*)connection + 12) + 1;
        *(int*)((nint)(void*)connection + 12) = (int)num;
    }

    /// <summary>
    /// Returns the count after decrementing. 0 means this was the last reference.
    /// </summary>
    internal static unsafe int ReleaseConnectionReference(Connection* connection)
    {
        int num = *(int*)((nint)(void*)connection + 12) - 1;
        *(int*)((nint)(void*)connection + 12) = (int)num;
        return num;
    }

    internal static unsafe int GetConnectionReferenceCount(Connection* connection)
    {
        return *(int*)((nint)(void*)connection + 12);
    }

    /// <summary>
    /// Clearing the timestamp at offset 64 to 0 marks it unset. This always returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ClearConnectionTimestamp(Connection* connection)
    {
        *(long*)((nint)(void*)connection + 64) = 0L;
        return true;
    }

    internal static unsafe void* GetConnectionPointer20(Connection* connection)
    {
        return (void*)*(int*)((nint)(void*)connection + 20);
    }

    internal static unsafe void SetConnectionPointer20(Connection* connection, void* value)
    {
        *(int*)((nint)(void*)connection + 20) = (int)(nint)value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag56(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 56) != 0;
    }

    internal static unsafe void SetConnectionFlag56(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 56) = value;
    }

    internal static unsafe long GetConnectionTimestamp(Connection* connection)
    {
        return *(long*)((nint)(void*)connection + 64);
    }

    /// <summary>
    /// Stores the current time in seconds. _time64 with a null argument only returns the value.
    /// </summary>
    internal static unsafe void SetConnectionTimestampToNow(Connection* connection)
    {
        *(long*)((nint)(void*)connection + 64) = Time64(null);
    }

    /// <summary>
    /// Endpoint pointers occupy 4-byte slots at offsets 0, 4 and 8, which fits a 32-bit layout.
    /// </summary>
    internal static unsafe void SetConnectionEndPoint0(Connection* connection, EndPoint* value)
    {
        *(int*)((nint)(void*)connection + 0) = (int)(nint)value;
    }

    internal static unsafe void SetConnectionEndPoint4(Connection* connection, EndPoint* value)
    {
        *(int*)((nint)(void*)connection + 4) = (int)(nint)value;
    }

    internal static unsafe void SetConnectionEndPoint8(Connection* connection, EndPoint* value)
    {
        *(int*)((nint)(void*)connection + 8) = (int)(nint)value;
    }

    internal static unsafe EndPoint* GetConnectionEndPoint0(Connection* connection)
    {
        return (EndPoint*)*(int*)((nint)(void*)connection);
    }

    internal static unsafe EndPoint* GetConnectionEndPoint4(Connection* connection)
    {
        return (EndPoint*)*(int*)((nint)(void*)connection + 4);
    }

    internal static unsafe EndPoint* GetConnectionEndPoint8(Connection* connection)
    {
        return (EndPoint*)*(int*)((nint)(void*)connection + 8);
    }

    internal static unsafe void SetConnectionFlag72(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 72) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag72(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 72) != 0;
    }

    internal static unsafe void SetConnectionValue76(Connection* connection, int value)
    {
        *(int*)((nint)(void*)connection + 76) = value;
    }

    internal static unsafe int GetConnectionValue76(Connection* connection)
    {
        return *(int*)((nint)(void*)connection + 76);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag82(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 82) != 0;
    }

    internal static unsafe void SetConnectionFlag82(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 82) = value;
    }

    internal static unsafe void SetConnectionFlag80(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 80) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag80(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 80) != 0;
    }

    internal static unsafe void SetConnectionFlag156(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 156) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag156(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 156) != 0;
    }

    internal static unsafe void SetConnectionFlag192(Connection* connection, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)connection + 192) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionFlag192(Connection* connection)
    {
        return *(byte*)((nint)(void*)connection + 192) != 0;
    }

    internal static unsafe void SetConnectionInfoValue160(ConnectionInfo* info, int value)
    {
        *(int*)((nint)(void*)info + 160) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetConnectionInfoFlag176(ConnectionInfo* info)
    {
        return *(byte*)((nint)(void*)info + 176) != 0;
    }

    internal static unsafe void SetConnectionInfoFlag176(ConnectionInfo* info, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)(void*)info + 176) = value;
    }

    internal static unsafe void SetConnectionInfoValue164(ConnectionInfo* info, int value)
    {
        *(int*)((nint)(void*)info + 164) = value;
    }

    internal static unsafe void SetConnectionInfoValue168(ConnectionInfo* info, int value)
    {
        *(int*)((nint)(void*)info + 168) = value;
    }

    internal static unsafe void SetConnectionInfoValue172(ConnectionInfo* info, int value)
    {
        *(int*)((nint)(void*)info + 172) = value;
    }

    internal static unsafe int GetConnectionInfoValue168(ConnectionInfo* info)
    {
        return *(int*)((nint)(void*)info + 168);
    }

    internal static unsafe int GetConnectionInfoValue172(ConnectionInfo* info)
    {
        return *(int*)((nint)(void*)info + 172);
    }

    /// <summary>
    /// A null content pointer is the empty state.
    /// </summary>
    internal static unsafe boost.any* InitEmptyAny(boost.any* any)
    {
        *(int*)((nint)(void*)any + 0) = 0;
        return any;
    }

    /// <summary>
    /// Moves the content pointer and empties the source, so only one any ever owns the placeholder.
    /// </summary>
    internal static unsafe boost.any* MoveAny(boost.any* any, boost.any* other)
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
    internal static unsafe void DestroyDataSet(DataSet* dataSet)
    {
        snq((std.kk*)dataSet);
        ClearList((std.akh*)((nint)(void*)dataSet + 20));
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

    internal static unsafe int GetDataSetCount(DataSet* dataSet)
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
    internal static unsafe void ClearList(std.akh* list)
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
