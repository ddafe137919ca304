/*
 * Reads and writes fields of a Settings block at fixed byte offsets, and holds small helpers for
 * the file-buffer, iterator, stream-position and tree objects used alongside it. The
 * ConnectionInfo slot at offset 8 and the AdminInfo slot at offset 12 are owned: their setters
 * delete the old object before storing the new one. The Device, MDMInfo and Connection setters
 * only overwrite the pointer. The file-buffer helpers share one layout: the FILE pointer at 84, a
 * close flag at 80, a one-byte back buffer at 72 and saved pointers at 60 and 64. InitBuffer
 * rewrites that layout after every open, setvbuf and close.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using std;

internal unsafe partial class Module1
{
    /// <summary>
    /// Writes one byte; every flag getter in this class reads a byte and treats any nonzero value
    /// as true.
    /// </summary>
    internal static void SetFlag756(Settings* settings, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)settings + 756) = value;
    }

    /// <summary>
    /// Runs acau on the object, then frees its memory only when bit 0 of flags is set. The same
    /// pointer is returned either way. Example: flags 1 or 3 frees it, while flags 0 or 2 only runs
    /// acau.
    /// </summary>
    internal static void* DeleteConnectionInfo(ConnectionInfo* connectionInfo, uint flags)
    {
        acau(connectionInfo);
        if ((flags & 1U) != 0) delete(connectionInfo);
        return connectionInfo;
    }

    /// <summary>
    /// Follows the DeleteConnectionInfo pattern, with acav as the first step and bit 0 of flags
    /// choosing whether delete runs.
    /// </summary>
    internal static void* DeleteAdminInfo(AdminInfo* adminInfo, uint flags)
    {
        acav(adminInfo);
        if ((flags & 1U) != 0) delete(adminInfo);
        return adminInfo;
    }

    /// <summary>
    /// Reads back the first of the three ints that SetValues144 stores at offsets 144, 148 and 152.
    /// </summary>
    internal static int GetValue144(Settings* settings)
    {
        return *(int*)((nint)settings + 144);
    }

    /// <summary>
    /// Writes three consecutive ints in order. Only the first has a getter here, GetValue144.
    /// </summary>
    internal static void SetValues144(Settings* settings, int first, int second, int third)
    {
        *(int*)((nint)settings + 144) = first;
        *(int*)((nint)settings + 148) = second;
        *(int*)((nint)settings + 152) = third;
    }

    /// <summary>
    /// Hands the yr object embedded at offset 32 of settings to ttt.
    /// </summary>
    internal static void ProcessMember32(Settings* settings)
    {
        ttt((yr*)((nint)settings + 32));
    }

    /// <summary>
    /// Calls deleteChildInfo without reading the settings argument.
    /// </summary>
    internal static void ReleaseChildInfo(Settings* settings)
    {
        deleteChildInfo();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetFlag796(Settings* settings)
    {
        return *(byte*)((nint)settings + 796) != 0;
    }

    internal static void SetFlag796(Settings* settings, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)settings + 796) = value;
    }

    /// <summary>
    /// Runs tld, then frees the object only when bit 0 of flags is set, following the same rule as
    /// DeleteConnectionInfo.
    /// </summary>
    internal static void* DeleteChildInfoObject(ChildInfo* childInfo, uint flags)
    {
        tld(childInfo);
        if ((flags & 1U) != 0) delete(childInfo);
        return childInfo;
    }

    /// <summary>
    /// Reaches sei through DestroyCgv, each cast passing the same address on, so the object is
    /// handled as a String starting at its first byte.
    /// </summary>
    internal static void DestroyCgu(cgu* value)
    {
        DestroyCgv((cgv*)value);
    }

    internal static void DestroyCgv(cgv* value)
    {
        sei((String*)value);
    }

    internal static void SetValues244(Settings* settings, int first, int second)
    {
        *(int*)((nint)settings + 244) = first;
        *(int*)((nint)settings + 248) = second;
    }

    internal static int GetValue244(Settings* settings)
    {
        return *(int*)((nint)settings + 244);
    }

    internal static int GetValue248(Settings* settings)
    {
        return *(int*)((nint)settings + 248);
    }

    /// <summary>
    /// Chain DestroyCgw → DestroyCgy → DestroyCha → DestroyChc → sdt. Every step reinterprets the
    /// same address, so the final call sees the object as an _Iterator_base12.
    /// </summary>
    internal static void DestroyCgw(cgw* value)
    {
        DestroyCgy((cgy*)value);
    }

    /// <summary>
    /// Chain DestroyCgx → DestroyCgz → DestroyChb → DestroyChd → sdt, the same address throughout.
    /// DestroyChk and DestroyChf also end here.
    /// </summary>
    internal static void DestroyCgx(cgx* value)
    {
        DestroyCgz((cgz*)value);
    }

    internal static void DestroyCgy(cgy* value)
    {
        DestroyCha((cha*)value);
    }

    internal static void DestroyCgz(cgz* value)
    {
        DestroyChb((chb*)value);
    }

    internal static void DestroyCha(cha* value)
    {
        DestroyChc((chc*)value);
    }

    internal static void DestroyChb(chb* value)
    {
        DestroyChd((chd*)value);
    }

    internal static void DestroyChc(chc* value)
    {
        sdt((_Iterator_base12*)value);
    }

    internal static void DestroyChd(chd* value)
    {
        sdt((_Iterator_base12*)value);
    }

    /// <summary>
    /// Chain DestroyChe → DestroyChj → sei, which treats the object as a String.
    /// </summary>
    internal static void DestroyChe(che* value)
    {
        DestroyChj((chj*)value);
    }

    internal static void DestroyChf(chf* value)
    {
        DestroyChk((chk*)value);
    }

    /// <summary>
    /// Hands the object to acgs viewed as a chq.
    /// </summary>
    internal static void DestroyChg(chg* value)
    {
        acgs((chq*)value);
    }

    /// <summary>
    /// Hands the object to accp viewed as a chl.
    /// </summary>
    internal static void DestroyChh(chh* value)
    {
        accp((chl*)value);
    }

    /// <summary>
    /// Chain DestroyChi → DestroyChm → DestroyCgw, ending in sdt like the other iterator
    /// destroyers.
    /// </summary>
    internal static void DestroyChi(chi* value)
    {
        DestroyChm((chm*)value);
    }

    internal static void DestroyChj(chj* value)
    {
        sei((String*)value);
    }

    internal static void DestroyChk(chk* value)
    {
        DestroyCgx((cgx*)value);
    }

    internal static void DestroyChm(chm* value)
    {
        DestroyCgw((cgw*)value);
    }

    /// <summary>
    /// Returns false whatever the settings contents are.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetConstantFalse(Settings* settings)
    {
        bool ret = false;
        return ret;
    }

    /// <summary>
    /// An early return when the same pointer is stored again keeps the kept object from being
    /// deleted. Otherwise any old object is deleted with flags 1, which frees it, and the slot is
    /// nulled before the new pointer is stored. The new pointer may itself be null, which simply
    /// empties the slot.
    /// </summary>
    internal static void SetConnectionInfo(Settings* settings, ConnectionInfo* connectionInfo)
    {
        if (*(ConnectionInfo**)((nint)settings + 8) == connectionInfo) return;
        if (*(ConnectionInfo**)((nint)settings + 8) != null)
        {
            var current = *(ConnectionInfo**)((nint)settings + 8);
            DeleteConnectionInfo(current, 1U);
            *(ConnectionInfo**)((nint)settings + 8) = null;
        }

        *(ConnectionInfo**)((nint)settings + 8) = connectionInfo;
    }

    internal static ConnectionInfo* GetConnectionInfo(Settings* settings)
    {
        ConnectionInfo* connectionInfo = *(ConnectionInfo**)((nint)settings + 8);
        return connectionInfo;
    }

    /// <summary>
    /// Same ownership rule as SetConnectionInfo, applied to the AdminInfo slot at offset 12.
    /// </summary>
    internal static void SetAdminInfo(Settings* settings, AdminInfo* adminInfo)
    {
        if (*(AdminInfo**)((nint)settings + 12) == adminInfo) return;

        if (*(AdminInfo**)((nint)settings + 12) != null)
        {
            var current = *(AdminInfo**)((nint)settings + 12);
            DeleteAdminInfo(current, 1U);
            *(AdminInfo**)((nint)settings + 12) = null;
        }
        *(AdminInfo**)((nint)settings + 12) = adminInfo;
    }

    internal static AdminInfo* GetAdminInfo(Settings* settings)
    {
        AdminInfo* adminInfo = *(AdminInfo**)((nint)settings + 12);
        return adminInfo;
    }

    /// <summary>
    /// Overwrites the pointer at offset 28 and frees nothing, unlike the ConnectionInfo and
    /// AdminInfo setters.
    /// </summary>
    internal static void SetMdmInfo(Settings* settings, MDMInfo* mdmInfo)
    {
        *(MDMInfo**)((nint)settings + 28) = mdmInfo;
    }

    internal static MDMInfo* GetMdmInfo(Settings* settings)
    {
        MDMInfo* mdmInfo = *(MDMInfo**)((nint)settings + 28);
        return mdmInfo;
    }

    /// <summary>
    /// Overwrites the Device pointer at offset 16. The previous pointer is not deleted.
    /// </summary>
    internal static void SetDevice(Settings* settings, Device* device)
    {
        *(Device**)((nint)settings + 16) = device;
    }

    internal static Device* GetDevice(Settings* settings)
    {
        Device* device = *(Device**)((nint)settings + 16);
        return device;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetFlag112(Settings* settings)
    {
        return *(byte*)((nint)settings + 112) != 0;
    }

    internal static void SetFlag112(Settings* settings, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)settings + 112) = value;
    }

    /// <summary>
    /// Copies the two ints at offsets 0 and 4 directly. It then passes four String pairs to sek, at
    /// offsets 8, 40, 72 and 104, which are 32 bytes apart. Returns target so the result can be
    /// used in a chained assignment.
    /// </summary>
    internal static UserAccount* AssignUserAccount(UserAccount* target, UserAccount* source)
    {
        *(int*)target = *(int*)source;
        *(int*)((nint)target + 4) = *(int*)((nint)source + 4);
        sek((String*)((nint)target + 8), (String*)((nint)source + 8));
        sek((String*)((nint)target + 40), (String*)((nint)source + 40));
        sek((String*)((nint)target + 72), (String*)((nint)source + 72));
        sek((String*)((nint)target + 104), (String*)((nint)source + 104));

        return target;
    }

    /// <summary>
    /// The settings argument is not read. The object comes from addy(), and index and value go to
    /// adeb.
    /// </summary>
    internal static void SetVersionValue(Settings* settings, int index, int value)
    {
        var versionInfo = addy();
        adeb(versionInfo, index, value);
    }

    /// <summary>
    /// Like SetVersionValue, settings is not read. The value comes from adea on the object addy()
    /// returns.
    /// </summary>
    internal static int GetVersionValue(Settings* settings, int index)
    {
        var versionInfo = addy();
        return adea(versionInfo, index);
    }

    internal static int GetValue188(Settings* settings)
    {
        return *(int*)((nint)settings + 188);
    }

    internal static void SetValue188(Settings* settings, int value)
    {
        *(int*)((nint)settings + 188) = value;
    }

    /// <summary>
    /// Passes result and the String at offset 192 to sek, then returns 0 on every path.
    /// </summary>
    internal static int GetText192(Settings* settings, String* result)
    {
        sek(result, (String*)((nint)settings + 192));
        var status = 0;
        return status;
    }

    /// <summary>
    /// Same as GetText192 with the arguments reversed, so the settings String is first. It also
    /// always returns 0.
    /// </summary>
    internal static int SetText192(Settings* settings, String* text)
    {
        sek((String*)((nint)settings + 192), text);
        var status = 0;
        return status;
    }

    /// <summary>
    /// Offsets 292, 293 and 294 are adjacent one-byte flags, each with its own getter and setter.
    /// </summary>
    internal static void SetFlag292(Settings* settings, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)settings + 292) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetFlag292(Settings* settings)
    {
        return *(byte*)((nint)settings + 292) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetFlag293(Settings* settings)
    {
        return *(byte*)((nint)settings + 293) != 0;
    }

    internal static void SetFlag293(Settings* settings, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)settings + 293) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetFlag294(Settings* settings)
    {
        return *(byte*)((nint)settings + 294) != 0;
    }

    internal static void SetFlag294(Settings* settings, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)settings + 294) = value;
    }

    internal static void SetFlag328(Settings* settings, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)settings + 328) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetFlag328(Settings* settings)
    {
        return *(byte*)((nint)settings + 328) != 0;
    }

    /// <summary>
    /// Offsets 749 and 750 are adjacent one-byte flags. Offset 752, right after them, holds the
    /// Connection pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetFlag749(Settings* settings)
    {
        return *(byte*)((nint)settings + 749) != 0;
    }

    internal static void SetFlag749(Settings* settings, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)settings + 749) = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetFlag750(Settings* settings)
    {
        return *(byte*)((nint)settings + 750) != 0;
    }

    internal static void SetFlag750(Settings* settings, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((nint)settings + 750) = value;
    }

    /// <summary>
    /// Overwrites the Connection pointer at offset 752. Nothing is deleted.
    /// </summary>
    internal static void SetConnection(Settings* settings, Connection* connection)
    {
        *(Connection**)((nint)settings + 752) = connection;
    }

    internal static Connection* GetConnection(Settings* settings)
    {
        Connection* connection = *(Connection**)((nint)settings + 752);
        return connection;
    }

    /// <summary>
    /// Forwards to achn with both sides viewed as yr, then returns target.
    /// </summary>
    internal static yc* AssignYc(yc* target, yc* _Right)
    {
        achn((yr*)target, (yr*)_Right);
        return target;
    }

    [SpecialName]
    internal static ccq* AssignCcq(ccq* target, ccq* _Right)
    {
        achy((cda*)target, (cda*)_Right);
        return target;
    }

    /// <summary>
    /// The file buffer sits 16 bytes into the stream object. The stream counts as open when that
    /// buffer holds a non-null FILE pointer, checked by IsBufferOpen.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsStreamOpen(cgr* stream)
    {
        var isOpen = IsBufferOpen((akm*)((nint)stream + 16));
        return isOpen;
    }

    /// <summary>
    /// Converts _Str through syg, then passes it with the mode and protection values to acga.
    /// </summary>
    internal static void OpenStream(cgr* stream, cp* _Str, int _Mode, int _Prot)
    {
        acga(stream, syg(_Str), _Mode, _Prot);
    }

    /// <summary>
    /// Locks the FILE only when one is attached, so a call on a closed buffer does nothing.
    /// UnlockFile follows the same rule.
    /// </summary>
    internal static void LockFile(akm* fileBuffer)
    {
        if (*(_iobuf**)((nint)fileBuffer + 84) != null)
        {
            _lock_file(*(_iobuf**)((nint)fileBuffer + 84));
        }
    }

    internal static void UnlockFile(akm* fileBuffer)
    {
        if (*(_iobuf**)((nint)fileBuffer + 84) != null) _unlock_file(*(_iobuf**)((nint)fileBuffer + 84));
    }

    /// <summary>
    /// Returns null when no FILE is attached or when setvbuf returns nonzero. A null buffer with
    /// count 0 selects mode 4, and any other pair selects mode 0. For example, (null, 0) gives 4,
    /// while (buf, 512) or (null, 8) gives 0. On success, InitBuffer reruns with _Openfl so the
    /// buffer's pointers are rebuilt from the FILE, and the buffer itself is returned as dd*.
    /// </summary>
    internal static dd* SetBuffer(akm* fileBuffer, sbyte* _Buffer, long _Count)
    {
        var file = *(_iobuf**)((nint)fileBuffer + 84);
        if (file != null)
        {
            int mode;
            if (_Buffer == null && _Count == 0L) mode = 4;
            else mode = 0;

            if (setvbuf(file, _Buffer, mode, (uint)_Count) == 0)
            {
                InitBuffer(fileBuffer, *(_iobuf**)((nint)fileBuffer + 84), akm._Initfl._Openfl);
                return (dd*)fileBuffer;
            }
        }
        return null;
    }

    /// <summary>
    /// The pointer acnt returns for _Loc goes to InitCodecvt, which decides what is stored at
    /// offset 68.
    /// </summary>
    internal static void ImbueLocale(akm* fileBuffer, locale* _Loc)
    {
        InitCodecvt(fileBuffer, acnt(_Loc));
    }

    /// <summary>
    /// Stores the buffer pointer at offset 0 and a byte at offset 4. That byte is 1 exactly when
    /// the buffer is null, so a null iterator is marked at construction.
    /// </summary>
    internal static ax* InitStreamIterator(ax* iterator, dd* _Sb)
    {
        *(dd**)iterator = _Sb;
        var isNull = _Sb == null;

        *(sbyte*)((nint)iterator + 4) = (sbyte)(isNull ? 1 : 0);
        return iterator;
    }

    /// <summary>
    /// Forwards to GetCgwValue, which gets the value from acke.
    /// </summary>
    internal static chp* GetCgwPointer(cgw* iterator)
    {
        var value = GetCgwValue(iterator);
        return value;
    }

    /// <summary>
    /// Returns the inverse of acio: true exactly when acio reports false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NotEqualCgy(cgy* iterator, cgy* _Right)
    {
        int result;

        if (!acio(iterator, _Right)) result = 1;
        else result = 0;

        return result != 0;
    }

    /// <summary>
    /// Reads the value through aciw, treating the same address as a cgz.
    /// </summary>
    internal static chr* GetCgxValue(cgx* iterator)
    {
        var value = aciw((cgz*)iterator);
        return value;
    }

    internal static chr* GetCgxPointer(cgx* iterator)
    {
        var value = GetCgxValue(iterator);
        return value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NotEqualCgz(cgz* iterator, cgz* _Right)
    {
        int result;

        if (!acix(iterator, _Right)) result = 1;
        else result = 0;

        return result != 0;
    }

    /// <summary>
    /// Zeroing goes through InitCik: the int at 0 and the long at 8 are cleared.
    /// </summary>
    internal static chs* InitChs(chs* value)
    {
        InitCik((cik*)value);
        return value;
    }

    /// <summary>
    /// Chain CopyCgw → CopyCgy → achh, each step reinterpreting both pointers and returning target.
    /// </summary>
    [SpecialName]
    internal static cgw* CopyCgw(cgw* target, cgw* source)
    {
        CopyCgy((cgy*)target, (cgy*)source);
        return target;
    }

    /// <summary>
    /// Chain CopyCcr → CopyCcs → CopyCct. The last step also copies the int at offset 8 after the
    /// base copy.
    /// </summary>
    internal static ccr* CopyCcr(ccr* target, ccr* source)
    {
        CopyCcs((ccs*)target, (ccs*)source);
        return target;
    }

    /// <summary>
    /// Chain CopyCgx → CopyCgz → achj.
    /// </summary>
    [SpecialName]
    internal static cgx* CopyCgx(cgx* target, cgx* source)
    {
        CopyCgz((cgz*)target, (cgz*)source);
        return target;
    }

    [SpecialName]
    internal static cgy* CopyCgy(cgy* target, cgy* source)
    {
        achh((cha*)target, (cha*)source);
        return target;
    }

    internal static ccs* CopyCcs(ccs* target, ccs* source)
    {
        CopyCct((cct*)target, (cct*)source);
        return target;
    }

    [SpecialName]
    internal static cgz* CopyCgz(cgz* target, cgz* source)
    {
        achj((chb*)target, (chb*)source);
        return target;
    }

    /// <summary>
    /// The base part goes through CopyCcu, which calls sds, before the int at offset 8 is copied
    /// directly.
    /// </summary>
    internal static cct* CopyCct(cct* target, cct* source)
    {
        CopyCcu((ccu*)target, (ccu*)source);
        *(int*)((nint)target + 8) = *(int*)((nint)source + 8);
        return target;
    }

    /// <summary>
    /// CopyChc, CopyChd and CopyCio all call sdr, whereas CopyCcu calls sds.
    /// </summary>
    [SpecialName]
    internal static chc* CopyChc(chc* target, chc* source)
    {
        sdr((_Iterator_base12*)target, (_Iterator_base12*)source);
        return target;
    }

    internal static ccu* CopyCcu(ccu* target, ccu* source)
    {
        sds((_Iterator_base12*)target, (_Iterator_base12*)source);
        return target;
    }

    [SpecialName]
    internal static chd* CopyChd(chd* target, chd* source)
    {
        sdr((_Iterator_base12*)target, (_Iterator_base12*)source);
        return target;
    }

    /// <summary>
    /// Takes the value stored at node offset 12 and passes it to acnu.
    /// </summary>
    internal static String* GetChyNodeKey(chy._Node* _Pnode)
    {
        return acnu(GetChyNodeValue(_Pnode));
    }

    /// <summary>
    /// Sets no fields and returns the pointer unchanged. ConstructChz, ConstructCdn and
    /// ConstructCie do the same.
    /// </summary>
    internal static cht* ConstructCht(cht* value)
    {
        return value;
    }

    internal static chz* ConstructChz(chz* value)
    {
        return value;
    }

    /// <summary>
    /// Passes the node through abtp, then through acnv, to get the key pointer.
    /// </summary>
    internal static uint* GetCdjNodeKey(cdj._Node* _Pnode)
    {
        var key = acnv(abtp(_Pnode));
        return key;
    }

    internal static cdn* ConstructCdn(cdn* value)
    {
        return value;
    }

    /// <summary>
    /// Compares the pointed-to values as unsigned and does not read the comparer. Example: 3
    /// against 7 gives true, while 7 against 7 gives false, so equal keys are never less.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool LessThan(bym* comparer, uint* _Left, uint* _Right)
    {
        int result;

        if (*_Left < *_Right) result = 1;
        else result = 0;

        return result != 0;
    }

    /// <summary>
    /// The FILE pointer at offset 84 is the only open/closed marker. InitBuffer sets it and clears
    /// it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsBufferOpen(akm* fileBuffer)
    {
        return *(_iobuf**)((nint)fileBuffer + 84) != null;
    }

    /// <summary>
    /// Returns null if no FILE was attached, if acih reports false, or if fclose returns nonzero.
    /// Otherwise it returns the buffer. fclose runs whenever a FILE is attached, even after acih
    /// fails. InitBuffer with _Closefl then always clears the fields, including the FILE pointer.
    /// </summary>
    internal static akm* CloseBuffer(akm* fileBuffer)
    {
        akm* result = fileBuffer;

        if (*(_iobuf**)((nint)fileBuffer + 84) == null) result = null;

        else
        {
            if (!acih(fileBuffer)) result = null;
            if (fclose(*(_iobuf**)((nint)fileBuffer + 84)) != 0) result = null;
        }

        InitBuffer(fileBuffer, null, akm._Initfl._Closefl);
        return result;
    }

    /// <summary>
    /// Sets the close flag at offset 80 to 1 only for _Openfl. Clears the byte at 73, then calls
    /// adoq with the buffer alone. When a FILE is given, the seven-argument adoq receives the
    /// FILE's fields at offsets 8, 0 and 4, passed twice in the same order. Finally the FILE is
    /// stored at 84, the int at 76 takes rbj and offset 68 is zeroed.
    /// </summary>
    internal static void InitBuffer(akm* fileBuffer, _iobuf* _File, akm._Initfl _Which)
    {
        int closeOnExit;

        if (_Which == akm._Initfl._Openfl) closeOnExit = 1;
        else closeOnExit = 0;

        *(sbyte*)((nint)fileBuffer + 80) = (sbyte)closeOnExit;
        *(sbyte*)((nint)fileBuffer + 73) = 0;
        adoq((dd*)fileBuffer);

        if (_File != null)
        {
            var basePointer = (sbyte**)((nint)_File + 8);
            var currentPointer = (sbyte**)_File;
            var count = (int*)((nint)_File + 4);
            adoq((dd*)fileBuffer, basePointer, currentPointer, count, basePointer, currentPointer, count);
        }
        *(_iobuf**)((nint)fileBuffer + 84) = _File;
        *(int*)((nint)fileBuffer + 76) = rbj;
        *(int*)((nint)fileBuffer + 68) = 0;
    }

    /// <summary>
    /// If adog reports true for the new object, offset 68 is zeroed. Otherwise the pointer is
    /// stored there and adoq resets the buffer pointers.
    /// </summary>
    internal static void InitCodecvt(akm* fileBuffer, dc* _Newpcvt)
    {
        if (adog((codecvt_base*)_Newpcvt))
        {
            *(int*)((nint)fileBuffer + 68) = 0;
        }
        else
        {
            *(dc**)((nint)fileBuffer + 68) = _Newpcvt;
            adoq((dd*)fileBuffer);
        }
    }

    /// <summary>
    /// Acts only when adnb returns the one-byte area at offset 72. It then restores the pointers
    /// that SetBackBuffer saved at offsets 60 and 64.
    /// </summary>
    internal static void ResetBackBuffer(akm* fileBuffer)
    {
        if ((nint)adnb((dd*)fileBuffer) == (nint)fileBuffer + 72)
        {
            adnh((dd*)fileBuffer, *(sbyte**)((nint)fileBuffer + 60), *(sbyte**)((nint)fileBuffer + 60), *(sbyte**)((nint)fileBuffer + 64));
        }
    }

    /// <summary>
    /// Saves the adnb and adnf pointers to offsets 60 and 64 only when they are not already in the
    /// area at 72. This keeps a second call from overwriting the saved pointers with back-buffer
    /// ones. It then points adnh at the range from 72 to 73, one byte.
    /// </summary>
    internal static void SetBackBuffer(akm* fileBuffer)
    {
        if ((nint)adnb((dd*)fileBuffer) != (nint)fileBuffer + 72)
        {
            *(sbyte**)((nint)fileBuffer + 60) = adnb((dd*)fileBuffer);
            *(sbyte**)((nint)fileBuffer + 64) = adnf((dd*)fileBuffer);
        }
        adnh((dd*)fileBuffer, (sbyte*)((nint)fileBuffer + 72), (sbyte*)((nint)fileBuffer + 72), (sbyte*)((nint)fileBuffer + 73));
    }

    /// <summary>
    /// Chain ConstructCgw → ConstructCgy → achh, passing the node and list along.
    /// </summary>
    internal static cgw* ConstructCgw(cgw* iterator, chy._Node* _Pnode, chx* _Plist)
    {
        ConstructCgy((cgy*)iterator, _Pnode, _Plist);
        return iterator;
    }

    internal static chp* GetCgwValue(cgw* iterator)
    {
        var value = acke((cgy*)iterator);
        return value;
    }

    /// <summary>
    /// Reads the node pointer stored at offset 8 of the iterator. GetChbNode does the same for cij
    /// nodes.
    /// </summary>
    internal static chy._Node* GetChaNode(cha* iterator)
    {
        var node = *(chy._Node**)((nint)iterator + 8);
        return node;
    }

    /// <summary>
    /// Passes the value at cij node offset 16 to acnw.
    /// </summary>
    internal static String* GetCijNodeKey(cij._Node* _Pnode)
    {
        return acnw(GetCijNodeValue(_Pnode));
    }

    internal static cie* ConstructCie(cie* value)
    {
        return value;
    }

    /// <summary>
    /// Chain ConstructCgx → ConstructCgz → achj.
    /// </summary>
    internal static cgx* ConstructCgx(cgx* iterator, cij._Node* _Pnode, cii* _Plist)
    {
        ConstructCgz((cgz*)iterator, _Pnode, _Plist);
        return iterator;
    }

    internal static cij._Node* GetChbNode(chb* iterator)
    {
        var node = *(cij._Node**)((nint)iterator + 8);
        return node;
    }

    /// <summary>
    /// Clears the int at offset 0 and the long at offset 8. Bytes 4 to 7 are left as they were.
    /// </summary>
    internal static cik* InitCik(cik* value)
    {
        *(int*)value = 0;
        *(long*)((nint)value + 8) = 0L;
        return value;
    }

    /// <summary>
    /// Zeroes offset 0, then stores the file position at 8 and the state at 16. GetFilePosition and
    /// GetState read those two back.
    /// </summary>
    internal static dw* InitFilePosition(dw* position, int _State, long _Fileposition)
    {
        *(long*)position = 0L;
        *(long*)((nint)position + 8) = _Fileposition;
        *(int*)((nint)position + 16) = _State;
        return position;
    }

    internal static int GetState(dw* position)
    {
        return *(int*)((nint)position + 16);
    }

    internal static long GetFilePosition(dw* position)
    {
        return *(long*)((nint)position + 8);
    }

    /// <summary>
    /// The second value goes through acnx here, and ConstructCit reads through acnx again for the
    /// int it stores at offset 4.
    /// </summary>
    internal static cdb* ConstructCdb(cdb* pair, uint* _Val1, void** _Val2)
    {
        ConstructCit((cit*)pair, _Val1, acnx(_Val2));
        return pair;
    }

    /// <summary>
    /// Chain DestroyCil → DestroyCim → DestroyCin → DestroyCio → sdt.
    /// </summary>
    internal static void DestroyCil(cil* value)
    {
        DestroyCim((cim*)value);
    }

    /// <summary>
    /// Forwards both pointers to acjg viewed as cin, then returns target.
    /// </summary>
    [SpecialName]
    internal static cim* CopyCim(cim* target, cim* source)
    {
        acjg((cin*)target, (cin*)source);
        return target;
    }

    internal static void DestroyCim(cim* value)
    {
        DestroyCin((cin*)value);
    }

    internal static void DestroyCin(cin* value)
    {
        DestroyCio((cio*)value);
    }

    [SpecialName]
    internal static cio* CopyCio(cio* target, cio* source)
    {
        sdr((_Iterator_base12*)target, (_Iterator_base12*)source);
        return target;
    }

    internal static void DestroyCio(cio* value)
    {
        sdt((_Iterator_base12*)value);
    }

    /// <summary>
    /// The value begins at offset 12, after the left, parent and right links at 0, 4 and 8.
    /// </summary>
    internal static chp* GetChyNodeValue(chy._Node* _Pnode)
    {
        return (chp*)((nint)_Pnode + 12);
    }

    /// <summary>
    /// Copies no fields and returns target unchanged. CopyChz, CopyCdn and CopyCie do the same.
    /// </summary>
    [SpecialName]
    internal static cht* CopyCht(cht* target, cht* source)
    {
        return target;
    }

    /// <summary>
    /// The allocator and count are not read. The node is freed with delete whatever count was
    /// passed, and the other Deallocate helpers do the same.
    /// </summary>
    internal static void DeallocateChyNode(cip* allocator, chy._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }

    [SpecialName]
    internal static chz* CopyChz(chz* target, chz* source)
    {
        return target;
    }

    internal static void DeallocateCiqNode(cir* allocator, ciq._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Returns the comparer argument without reading the tree.
    /// </summary>
    internal static bym* SelectBym(cda* tree, bym* comparer)
    {
        return comparer;
    }

    /// <summary>
    /// Builds tree's nodes from _Right's root with acjy, attaching them to tree's head at offset 8,
    /// then copies the count at offset 12. If abto gives 0 for the new root, the links from abso
    /// and abtu are filled from abuc and abub. Otherwise both point at the head.
    /// </summary>
    internal static void CopyTree(cda* tree, cda* _Right)
    {
        *(int*)abtv(tree) = acjy(tree, *(int*)abtv(_Right), *(int*)((nint)tree + 8));
        *(uint*)((nint)tree + 12) = GetCdaSize(_Right);
        if (*abto(*(int*)abtv(tree)) == 0)
        {
            *(int*)abso(tree) = abuc(*(int*)abtv(tree));
            *(int*)abtu(tree) = abub(*(int*)abtv(tree));
        }
        else
        {
            *(int*)abso(tree) = *(int*)((nint)tree + 8);
            *(int*)abtu(tree) = *(int*)((nint)tree + 8);
        }
    }

    [SpecialName]
    internal static cdn* CopyCdn(cdn* target, cdn* source)
    {
        return target;
    }

    /// <summary>
    /// Forwards the node and list to achh, with the iterator viewed as cha.
    /// </summary>
    internal static cgy* ConstructCgy(cgy* iterator, chy._Node* _Pnode, chx* _Plist)
    {
        achh((cha*)iterator, _Pnode, _Plist);
        return iterator;
    }

    /// <summary>
    /// cij node values begin at offset 16, while chy node values begin at 12.
    /// </summary>
    internal static chr* GetCijNodeValue(cij._Node* _Pnode)
    {
        return (chr*)((nint)_Pnode + 16);
    }

    [SpecialName]
    internal static cie* CopyCie(cie* target, cie* source)
    {
        return target;
    }

    internal static void DeallocateCijNode(cis* allocator, cij._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Forwards the node and list to achj, with the iterator viewed as chb.
    /// </summary>
    internal static cgz* ConstructCgz(cgz* iterator, cij._Node* _Pnode, cii* _Plist)
    {
        achj((chb*)iterator, _Pnode, _Plist);
        return iterator;
    }

    /// <summary>
    /// Copies the first int of _Val1 to offset 0, and the int reached through acnx(_Val2) to offset
    /// 4.
    /// </summary>
    internal static cit* ConstructCit(cit* pair, uint* _Val1, void** _Val2)
    {
        *(int*)pair = *(int*)_Val1;
        *(int*)((nint)pair + 4) = *(int*)acnx(_Val2);
        return pair;
    }

    /// <summary>
    /// DestroyCiu, DestroyCiv and DestroyCiw all call adky on the object viewed as
    /// _Container_base12.
    /// </summary>
    internal static void DestroyCiu(ciu* value)
    {
        adky((_Container_base12*)value);
    }

    internal static void DestroyCiv(civ* value)
    {
        adky((_Container_base12*)value);
    }

    internal static void DestroyCiw(ciw* value)
    {
        adky((_Container_base12*)value);
    }

    /// <summary>
    /// Calls acmg first, then acmc with the old root. Only after that are the root link, the
    /// leftmost link and the link from acme pointed back at the head node at offset 8, and the
    /// count at 12 set to 0. The order matters: acmc still needs the old root value before the link
    /// is overwritten.
    /// </summary>
    internal static void ClearChn(chn* tree)
    {
        acmg(tree, tree, 0);
        acmc(tree, *GetChnRoot(tree));
        *GetChnRoot(tree) = *(chy._Node**)((nint)tree + 8);
        *GetChnLeftmost(tree) = *(chy._Node**)((nint)tree + 8);
        *(chy._Node**)acme(tree) = *(chy._Node**)((nint)tree + 8);
        *(int*)((nint)tree + 12) = 0;
    }

    /// <summary>
    /// The leftmost link is the head node's left field.
    /// </summary>
    internal static chy._Node** GetChnLeftmost(chn* tree)
    {
        var link = GetChyNodeLeft(*(chy._Node**)((nint)tree + 8));
        return link;
    }

    /// <summary>
    /// The root link is the head node's parent field.
    /// </summary>
    internal static chy._Node** GetChnRoot(chn* tree)
    {
        var link = GetChyNodeParent(*(chy._Node**)((nint)tree + 8));
        return link;
    }

    /// <summary>
    /// chy nodes keep the color byte at 64 and the nil marker byte at 65.
    /// </summary>
    internal static sbyte* GetChyNodeColor(chy._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 64);
    }

    internal static sbyte* GetChyNodeIsNil(chy._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 65);
    }

    /// <summary>
    /// Links sit 4 bytes apart (left 0, parent 4, right 8), so this layout uses 4-byte pointers.
    /// </summary>
    internal static chy._Node** GetChyNodeLeft(chy._Node* _Pnode)
    {
        return (chy._Node**)_Pnode;
    }

    internal static chy._Node** GetChyNodeParent(chy._Node* _Pnode)
    {
        return (chy._Node**)((nint)_Pnode + 4);
    }

    internal static chy._Node** GetChyNodeRight(chy._Node* _Pnode)
    {
        return (chy._Node**)((nint)_Pnode + 8);
    }

    /// <summary>
    /// The allocator is not read. The count goes to acof with a second argument of 0.
    /// </summary>
    internal static chy._Node* AllocateChyNodes(cip* allocator, uint _Count)
    {
        return acof(_Count, 0);
    }

    /// <summary>
    /// Same sequence as ClearChn: acmp, then acmk with the old root from acmn. Then root, leftmost
    /// and acmm's link are reset to the head at offset 8, and the count becomes 0.
    /// </summary>
    internal static void ClearCho(cho* tree)
    {
        acmp(tree, tree, 0);
        acmk(tree, *(ciq._Node**)acmn(tree));
        *(ciq._Node**)acmn(tree) = *(ciq._Node**)((nint)tree + 8);
        *GetChoLeftmost(tree) = *(ciq._Node**)((nint)tree + 8);
        *(ciq._Node**)acmm(tree) = *(ciq._Node**)((nint)tree + 8);
        *(int*)((nint)tree + 12) = 0;
    }

    internal static ciq._Node** GetChoLeftmost(cho* tree)
    {
        var link = GetCiqNodeLeft(*(ciq._Node**)((nint)tree + 8));
        return link;
    }

    /// <summary>
    /// ciq nodes are smaller: color at 36 and nil marker at 37.
    /// </summary>
    internal static sbyte* GetCiqNodeColor(ciq._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 36);
    }

    internal static sbyte* GetCiqNodeIsNil(ciq._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 37);
    }

    internal static ciq._Node** GetCiqNodeLeft(ciq._Node* _Pnode)
    {
        return (ciq._Node**)_Pnode;
    }

    internal static ciq._Node** GetCiqNodeParent(ciq._Node* _Pnode)
    {
        return (ciq._Node**)((nint)_Pnode + 4);
    }

    internal static ciq._Node** GetCiqNodeRight(ciq._Node* _Pnode)
    {
        return (ciq._Node**)((nint)_Pnode + 8);
    }

    /// <summary>
    /// The allocator is not read. The count goes to acoj with 0.
    /// </summary>
    internal static ciq._Node* AllocateCiqNodes(cir* allocator, uint _Count)
    {
        return acoj(_Count, 0);
    }

    /// <summary>
    /// Reads the element count at offset 12, the same slot that CopyTree writes and the Clear
    /// helpers zero.
    /// </summary>
    internal static uint GetCdaSize(cda* tree)
    {
        return *(uint*)((nint)tree + 12);
    }

    /// <summary>
    /// The allocator is not read. The count goes to acom with 0.
    /// </summary>
    internal static cdj._Node* AllocateCdjNodes(cdl* allocator, uint _Count)
    {
        return acom(_Count, 0);
    }

    /// <summary>
    /// Same sequence as ClearChn, using acmz and acmv, with the links reset to the head node at
    /// offset 8 and the count zeroed.
    /// </summary>
    internal static void ClearChq(chq* tree)
    {
        acmz(tree, tree, 0);
        acmv(tree, *GetChqRoot(tree));
        *GetChqRoot(tree) = *(cij._Node**)((nint)tree + 8);
        *GetChqLeftmost(tree) = *(cij._Node**)((nint)tree + 8);
        *(cij._Node**)acmx(tree) = *(cij._Node**)((nint)tree + 8);
        *(int*)((nint)tree + 12) = 0;
    }

    internal static cij._Node** GetChqLeftmost(chq* tree)
    {
        var link = GetCijNodeLeft(*(cij._Node**)((nint)tree + 8));
        return link;
    }

    internal static cij._Node** GetChqRoot(chq* tree)
    {
        var link = GetCijNodeParent(*(cij._Node**)((nint)tree + 8));
        return link;
    }

    /// <summary>
    /// cij nodes use the same color and nil offsets as chy nodes, 64 and 65.
    /// </summary>
    internal static sbyte* GetCijNodeColor(cij._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 64);
    }

    internal static sbyte* GetCijNodeIsNil(cij._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 65);
    }

    internal static cij._Node** GetCijNodeLeft(cij._Node* _Pnode)
    {
        return (cij._Node**)_Pnode;
    }

    internal static cij._Node** GetCijNodeParent(cij._Node* _Pnode)
    {
        return (cij._Node**)((nint)_Pnode + 4);
    }

    internal static cij._Node** GetCijNodeRight(cij._Node* _Pnode)
    {
        return (cij._Node**)((nint)_Pnode + 8);
    }

    /// <summary>
    /// The allocator is not read. The count goes to acoq with 0.
    /// </summary>
    internal static cij._Node* AllocateCijNodes(cis* allocator, uint _Count)
    {
        return acoq(_Count, 0);
    }

    /// <summary>
    /// Forwards the node and list to acje, with the iterator viewed as cim.
    /// </summary>
    internal static cil* ConstructCil(cil* iterator, ciq._Node* _Pnode, cid* _Plist)
    {
        acje((cim*)iterator, _Pnode, _Plist);
        return iterator;
    }

    /// <summary>
    /// Returns the inverse of acma: true exactly when acma reports false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NotEqualCim(cim* iterator, cim* _Right)
    {
        int result;
        if (!acma(iterator, _Right)) result = 1;
        else result = 0;
        return result != 0;
    }

    /// <summary>
    /// Calls sdr with the single pointer, then returns it.
    /// </summary>
    internal static chc* ConstructChc(chc* value)
    {
        sdr((_Iterator_base12*)value);
        return value;
    }
}
