/*
 * Declares the entry points the image code uses to reach native image processing. A few members
 * are direct P/Invoke bindings: Win32 display and color-management calls, the bitmap copy
 * routines, file profile and IPTC readers, parameter initializers and a set of test kernels. Most
 * members are managed wrappers. Each one packs its arguments, in declared order, into a new object
 * array and hands that array with a function-name string to
 * ProcessingServerHandler.Instance.ServerCall, then unboxes the returned object as the result. The
 * wrappers never read the object array again. Only the return value and changes made inside
 * referenced objects, such as arrays and buffers, reach the caller. CopyMem, MoveMem, WriteBmp and
 * one Denoise2 overload do their work or delegate locally instead.
 */
using System;
using System.Runtime.InteropServices;
using Quarevel.Misc;
using System.Runtime.CompilerServices;
using static Quarevel.Misc.InteropPMStructs;

namespace AldeFen
{
    /// <summary>
    /// All members are static, so callers use the class as a namespace for native and server entry
    /// points and never create an instance. The one piece of shared state is the public static
    /// field at the bottom.
    /// </summary>
    public class InteropPM
    {
        /// <summary>
        /// DllImport needs compile-time constant library names, so every name here is a const
        /// string. Windows resolves a bare file name like these through the normal DLL search order
        /// when the first call through an import is made, not when the class loads.
        /// </summary>
        private const string QuarevelLib2Name1 = "Quarevel31Lib2-1.dll";
        /// <summary>
        /// Differs from the previous constant only in its numeric suffix. An import bound to one of
        /// these three names loads a separate module from the other two.
        /// </summary>
        private const string QuarevelLib2Name2 = "Quarevel31Lib2-2.dll";
        /// <summary>
        /// The third variant of the same series. Changing one of these strings changes which file
        /// the loader looks for, with no compile-time check that the file exists.
        /// </summary>
        private const string QuarevelLib2Name3 = "Quarevel31Lib2-3.dll";
        /// <summary>
        /// The PSD profile reader and the IPTC reader below bind to this name. A missing file
        /// surfaces as DllNotFoundException on their first call, not at startup.
        /// </summary>
        private const string QuarevelLibName = "Quarevel40Lib1.dll";
        /// <summary>
        /// Declared here alongside the other library names. No import in this class uses it as an
        /// attribute argument.
        /// </summary>
        private const string QuarevelDeghostLibName = "QuarevelLib7.dll";
        /// <summary>
        /// Holds the same text as the literal in the Cms.GetProfileForDC import. Both therefore
        /// name one module, which Windows loads once per process.
        /// </summary>
        private const string QuarevelLib2Name = "Quarevel40Lib2.dll";
        /// <summary>
        /// The parameter initializers and the Test kernels bind to this name, and all of them use
        /// the Cdecl convention.
        /// </summary>
        private const string QuarevelLib3Name = "Quarevel40Lib3.dll";
        /// <summary>
        /// A second Lib3 file name kept next to the main one. No import attribute in this class
        /// refers to it.
        /// </summary>
        private const string QuarevelLib3NameOpt = "Quarevel32Lib3Opt.dll";
        /// <summary>
        /// Part of the same set of library names. Keeping them together means a renamed binary
        /// needs a change in one place for every import that uses the constant rather than a
        /// literal.
        /// </summary>
        private const string QuarevelRegLibName = "QuarevelRegLib.dll"; 
        /// <summary>
        /// Another library name in the same set. No import in this class points at it.
        /// </summary>
        private const string QuarevelLib5Name = "QuarevelDefringeLib.dll";
        /// <summary>
        /// A constant like the others. Being private, its value is visible to nothing outside
        /// InteropPM.
        /// </summary>
        private const string QuarevelMetaLibName = "QuarevelMetaLib.dll";
        /// <summary>
        /// Kept with the other native library names. No import attribute in this class uses it.
        /// </summary>
        private const string QuarevelNoisReductionLibName = "QuarevelNRLib.dll";
        /// <summary>
        /// GetJpegIccProfile binds to this name. Unlike the others the string is lower case, which
        /// the Windows loader ignores when matching file names.
        /// </summary>
        private const string QuarevelLibJpgName = "quarevel40_jpg.dll";
        /// <summary>
        /// All six Display imports below, the CopyBitmap and CopyScaledBitmapFromBuffer families,
        /// load from this one module.
        /// </summary>
        private const string QuarevelLibDisplayName = "Quarevel32.dll";
        /// <summary>
        /// GetTiffIccProfile binds here, while the JPEG and PSD profile readers use different
        /// modules.
        /// </summary>
        private const string QuarevelLibTiffName = "Quarevel_Tiff.dll";       
        
        /***************************************/
        /*                Cms                  */
        /***************************************/
        public class Cms
        {
            /// <summary>
            /// With explicit layout each field sits at the byte offset given in its attribute, and
            /// Size fixes the unmanaged block at 714 bytes whatever the fields add up to. Each text
            /// region is declared as a single Char at its start, so the offsets decide the region
            /// widths. DeviceName spans 68 - 4 = 64 bytes, DeviceString 324 - 68 = 256 and DeviceID
            /// 584 - 328 = 256.
            /// </summary>
            [StructLayoutAttribute(LayoutKind.Explicit, Pack = 1, Size = 714)]
            public struct DISPLAY_DEVICE
            {
                /// <summary>
                /// Callers set this to the size of the structure, 714 here, before
                /// EnumDisplayDevices, which reads it to learn how much it may write.
                /// </summary>
                [FieldOffsetAttribute(0)]
                public int cb;
                /// <summary>
                /// Start of the 64-byte name region that ends where DeviceString begins. The
                /// managed field holds only its first character.
                /// </summary>
                [FieldOffsetAttribute(4)]
                public Char DeviceName;
                /// <summary>
                /// Start of the 256-byte region that runs up to StateFlags at 324.
                /// </summary>
                [FieldOffsetAttribute(68)]
                public Char DeviceString;
                /// <summary>
                /// A 4-byte field at 324, just before DeviceID at 328, so no padding lies between
                /// them.
                /// </summary>
                [FieldOffsetAttribute(324)]
                public int StateFlags;
                /// <summary>
                /// Start of a 256-byte region that ends where DeviceKey begins at 584.
                /// </summary>
                [FieldOffsetAttribute(328)]
                public Char DeviceID;
                /// <summary>
                /// The last declared field. The space from here to the fixed 714-byte size belongs
                /// to this region.
                /// </summary>
                [FieldOffsetAttribute(584)]
                public Char DeviceKey;
            }
            
            /// <summary>
            /// The library is given as a literal whose value equals QuarevelLib2Name, so this binds
            /// to the same module as any import using that constant. Both buffers are raw pointers,
            /// so the caller must pin them, for example with fixed, for the whole call. The native
            /// side can read and write the length through lenProfileBuf.
            /// </summary>
            [DllImport("Quarevel40Lib2.dll", EntryPoint = "profile4dc")]
            public static extern unsafe int GetProfileForDC(int dc, int* lenProfileBuf, byte* nameBuf);
            
            /// <summary>
            /// The wide-character entry point is used, so the string arguments and the text regions of
            /// DISPLAY_DEVICE are UTF-16. iDevNum is an index, and callers enumerate by
            /// increasing it until the call returns false.
            /// </summary>
            [DllImport("user32", EntryPoint="EnumDisplayDevicesW", CharSet = CharSet.Unicode)]
            public static extern bool EnumDisplayDevices(string lpDevice, int iDevNum, ref Cms.DISPLAY_DEVICE lpDisplayDevice, int dwFlags);
            
            /// <summary>
            /// With no CharSet set, the two strings marshal as ANSI, which matches the ANSI
            /// CreateDCA entry point named here. The int result has the same type as the hDC and dc
            /// parameters of SetICMMode and GetProfileForDC, so it can be passed straight to them.
            /// </summary>
            [DllImport("gdi32", EntryPoint = "CreateDCA")]
            public static extern int CreateDC(string plDriver, string lpDevice, int lpOutput, int lpInit);
            
            /// <summary>
            /// hDC and enableIcm go to Win32 unchanged. The int result is handed back as is, with
            /// no translation into an exception.
            /// </summary>
            [DllImport("gdi32", EntryPoint = "SetICMMode")]
            public static extern int SetICMMode(int hDC, int enableIcm);
        };

        /***************************************/
        /*               Display               */
        /***************************************/
        [DllImport(QuarevelLibDisplayName, EntryPoint = "copyBitmap")]
        public static extern unsafe Int32 CopyBitmap(int w, int h, int x, int y, int destStride, int srcStride, IntPtr srcImage, byte* destImage);
        /// <summary>
        /// Same native entry point as the overload above. Only the source parameter type differs,
        /// byte* instead of IntPtr, and both marshal as a plain pointer. Callers holding a fixed
        /// byte buffer and callers holding an IntPtr reach the same code.
        /// </summary>
        [DllImport(QuarevelLibDisplayName, EntryPoint = "copyBitmap")]
        public static extern unsafe Int32 CopyBitmap(int w, int h, int x, int y, int destStride, int srcStride, byte* srcImage, byte* destImage);

        /// <summary>
        /// w, h, x and y name a bitmap region. The strides are passed separately because rows may
        /// carry padding, so the row width in bytes and the stride can differ. Destination memory
        /// must stay valid and pinned until the call returns.
        /// </summary>
        [DllImport(QuarevelLibDisplayName, EntryPoint = "copyScaledBitmapFromBuffer")]
        public static extern unsafe int CopyScaledBitmapFromBuffer(int bmW, int bmH, int bfW, int bfH, int bmStride, int bfStride, int x, int y, float factor, byte* bmImage, byte* bfImage);
        /// <summary>
        /// Overload of the scaled copy that takes the bitmap side as an IntPtr. Argument order and
        /// entry point are identical to the byte* version.
        /// </summary>
        [DllImport(QuarevelLibDisplayName, EntryPoint = "copyScaledBitmapFromBuffer")]
        public static extern unsafe int CopyScaledBitmapFromBuffer(int bmW, int bmH, int bfW, int bfH, int bmStride, int bfStride, int x, int y, float factor, IntPtr bmImage, byte* bfImage);

        /// <summary>
        /// Binds to a separately exported variant whose parameter list matches
        /// copyScaledBitmapFromBuffer, so the two can be swapped by name alone.
        /// </summary>
        [DllImport(QuarevelLibDisplayName, EntryPoint = "copyScaledBitmapFromBufferTest")]
        public static extern unsafe int CopyScaledBitmapFromBufferTest(int bmW, int bmH, int bfW, int bfH, int bmStride, int bfStride, int x, int y, float factor, byte* bmImage, byte* bfImage);
        /// <summary>
        /// IntPtr form of the test variant above, mirroring the pair of overloads for the plain
        /// scaled copy.
        /// </summary>
        [DllImport(QuarevelLibDisplayName, EntryPoint = "copyScaledBitmapFromBufferTest")]
        public static extern unsafe int CopyScaledBitmapFromBufferTest(int bmW, int bmH, int bfW, int bfH, int bmStride, int bfStride, int x, int y, float factor, IntPtr bmImage, byte* bfImage);

        /// <summary>
        /// Adds a trailing table pointer to the scaled-copy parameters. The table is read through a
        /// raw pointer, so its memory must stay pinned for the call like the two image buffers.
        /// </summary>
        [DllImport(QuarevelLibDisplayName, EntryPoint = "copyScaledBitmapFromBufferTest2")]
        public static extern unsafe int CopyScaledBitmapFromBufferTest2(int bmW, int bmH, int bfW, int bfH, int bmStride, int bfStride, int x, int y, float factor, byte* bmImage, byte* bfImage, byte* table);
        /// <summary>
        /// IntPtr-for-bitmap overload of the table variant. The table and buffer arguments keep
        /// byte* in both overloads.
        /// </summary>
        [DllImport(QuarevelLibDisplayName, EntryPoint = "copyScaledBitmapFromBufferTest2")]
        public static extern unsafe int CopyScaledBitmapFromBufferTest2(int bmW, int bmH, int bfW, int bfH, int bmStride, int bfStride, int x, int y, float factor, IntPtr bmImage, byte* bfImage, byte* table);

        /**************************************/
        /*                  Lib                */
        /*************************************/
        [DllImport(QuarevelLibJpgName, EntryPoint = "jpg_profile")]
        public static extern unsafe int GetJpegIccProfile(string chemin, byte* profileBuf);

        /// <summary>
        /// pages is passed straight through beside the path. As in the JPEG reader, the profile
        /// bytes are written through profileBuf, so the buffer must already be big enough and
        /// pinned.
        /// </summary>
        [DllImport(QuarevelLibTiffName, EntryPoint = "tif_profile")]
        public static extern unsafe int GetTiffIccProfile(string chemin, int pages, byte* profileBuf);

        /// <summary>
        /// Same shape as the JPEG reader but bound to QuarevelLibName. The string path marshals
        /// with the default ANSI setting because no CharSet is given.
        /// </summary>
        [DllImport(QuarevelLibName, EntryPoint = "psd_profile")]
        public static extern unsafe int GetPsdIccProfile(string chemin, byte* profileBuf);

        /// <summary>
        /// iptcLen and iptcOffset are given by the caller, so the native reader gets the block size
        /// and position as arguments. iptcBuf must hold at least iptcLen bytes.
        /// </summary>
        [DllImport(QuarevelLibName, EntryPoint = "read_iptc")]
        public static extern unsafe int GetIptcData(string chemin, int iptcLen, int iptcOffset, byte* iptcBuf);

        /// <summary>
        /// Passed by ref, the native side receives a pointer to the struct data, not a copy on the
        /// stack. Cdecl must match the native export, or the stack is left unbalanced after the
        /// call.
        /// </summary>
        [DllImport(QuarevelLib3Name, CallingConvention = CallingConvention.Cdecl)]
        public static extern void init_optim_param(ref optim_param_struct optimParam);

        /// <summary>
        /// Same calling convention and by-ref passing as init_optim_param, so the native code fills
        /// dimParam in place. A caller needs to run this before handing the value to
        /// dim_param_struct-taking wrappers if they expect initialized fields.
        /// </summary>
        [DllImport(QuarevelLib3Name, CallingConvention = CallingConvention.Cdecl)]
        public static extern void init_dim_param(ref dim_param_struct dimParam);

        /*************** Denoise *******************/
        public static int Denoise2([MarshalAs(UnmanagedType.I4)]Int32 wOrig, [MarshalAs(UnmanagedType.I4)] Int32 hOrig, [MarshalAs(UnmanagedType.I4)] Int32 sppIn, [MarshalAs(UnmanagedType.I4)] Int32 rowStride,
            [MarshalAs(UnmanagedType.I4)] Int32 bps, [MarshalAs(UnmanagedType.I4)] Int32 baseUnitTile, [MarshalAs(UnmanagedType.I4)] Int32 nbProc,
            [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 8)]float[] nrParams, PBuffer work, [In] PBuffer inImage, [Out] PBuffer outImage)
        {
            // The offset into inImage is fixed at 0 here, so this overload always processes from
            // the start of the input buffer.
            Int64 inLen = 0;
            // Passing the Int64 local chooses the overload that takes inImagesOffset and forwards
            // to the server call "denoise2". The return value comes back unchanged.
            return Denoise2(wOrig, hOrig, sppIn, rowStride, bps, baseUnitTile, nbProc, nrParams, work, inImage, inLen, outImage);
        }

        /*************** mem move *******************/
        public static int CopyMem(PBuffer source, long srcOffset, long size, PBuffer dest, long dstOffset)
        {
            // Runs locally through MemoryManager and does not go through the server. The
            // parameters are reordered to source, source offset, destination, destination offset
            // and then size, so size moves from third to last.
            MemoryManager.CopyPBuffer(source, srcOffset, dest, dstOffset, size);
            // The result is always 1. A failure shows up only as an exception thrown by
            // CopyPBuffer, never as a different return code.
            return 1;
        }

        public static int MoveMem(PBuffer source, long srcOffset, long size, PBuffer dest, long dstOffset)
        {
            // Forwards to memmove below, which puts the destination first. The source/destination
            // pair is swapped here, so MoveMem keeps the same argument order as CopyMem.
            return memmove(dest, dstOffset, source, srcOffset, size);
        }

        /************* bmp **************/

        public static int WriteBmp(string fileName, int w, int h, int rowStride, int spp, int bps, PBuffer imageBuffer)
        {
            // Always throws, before any argument is used. Callers reaching this path must handle
            // NotSupportedException instead of checking a return code.
            throw new System.NotSupportedException("Saving as BMP is no longer supported.");
        }
        
        /*************** Color Management *******************/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int transformThruColorProfile([MarshalAs(UnmanagedType.I4)] int w, [MarshalAs(UnmanagedType.I4)] int h, [MarshalAs(UnmanagedType.I4)]int spp, [MarshalAs(UnmanagedType.I4)]int stride, 
                                [Out] PBuffer destImage, [In] PBuffer srcImage, byte[] profileBuf, [MarshalAs(UnmanagedType.I4)]int profileLen, string profileName)
        {
            // The template every server wrapper follows. Each argument is boxed into a fresh
            // object array in declared order and sent with the function-name string. Ints and
            // other values are boxed copies, so only the arrays and buffers passed in can carry
            // results back. The (Int32) cast unboxes the returned object. It throws
            // InvalidCastException if the box holds any type other than Int32, and
            // NullReferenceException if the result is null.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("transformThruColorProfile", 
                new object[] {w, h, spp, stride, destImage, srcImage, profileBuf, profileLen, profileName});
        }

        /// <summary>
        /// NoInlining keeps the JIT from merging this method into its callers, so it always runs as
        /// its own stack frame. The method is not extern, so the MarshalAs, In and Out attributes
        /// on its parameters do no marshalling on a managed call; they stay as metadata readable
        /// through reflection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int CopyScaledBitmapFromBufferOptimized([MarshalAs(UnmanagedType.I4)] int bmW, [MarshalAs(UnmanagedType.I4)] int bmH, [MarshalAs(UnmanagedType.I4)] int bfW, [MarshalAs(UnmanagedType.I4)] int bfH, 
            [MarshalAs(UnmanagedType.I4)] int bmStride, [MarshalAs(UnmanagedType.I4)] int bfStride, [MarshalAs(UnmanagedType.I4)] int spp, 
            [MarshalAs(UnmanagedType.I4)] int bps,	[MarshalAs(UnmanagedType.I4)] int ox, [MarshalAs(UnmanagedType.I4)] int oy, [MarshalAs(UnmanagedType.I4)] int x, [MarshalAs(UnmanagedType.I4)] int y, 
            [MarshalAs(UnmanagedType.R4)]float factor, [MarshalAs(UnmanagedType.R4)]float pixelAverage,
            [Out]PBuffer bmImage, [In]PBuffer bfImage, byte[,] ratios, float[] exps2, byte[]profileBuf, [MarshalAs(UnmanagedType.I4)] int profileLen, string profileName)
        {
            // The name string starts with a lower-case letter while the method is PascalCase, so a
            // search by method name will not find the server-side counterpart. ratios is a
            // two-dimensional byte array and travels in the object array as a single reference.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("copyScaledBitmapFromBufferOptimized",
                new object[] { bmW, bmH, bfW, bfH, bmStride, bfStride, spp, bps, ox, oy, x, y, factor, pixelAverage, bmImage, bfImage, ratios, exps2, profileBuf, profileLen, profileName });
        }

        /*************** createDibFromFile *******************/
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int createDibDrawableBitmap([MarshalAs(UnmanagedType.I4)] int w, [MarshalAs(UnmanagedType.I4)] int h, int srcRowStride, int destRowStride,
            [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bps, [MarshalAs(UnmanagedType.R4)] float pixelAverage,
            [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeConst = 3)] byte[,] ratios,
            [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 3)] float[] exps2,
            [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[]profileBuf, int profileLen, string profileName, 
            [In] PBuffer srcImage, [Out] PBuffer destImage)
        {
            // Fourteen values go into the array in declared order. The LPArray attributes with
            // SizeConst are metadata here, so the array lengths are whatever the caller allocated.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("createDibDrawableBitmap",
                 new object[] { w, h, srcRowStride, destRowStride, spp, bps, pixelAverage, ratios, exps2, profileBuf, profileLen, profileName, srcImage, destImage });
        }

        /// <summary>
        /// Update region parameters follow the full-image ones. updateXStart/updateWidth and
        /// updateYStart/updateHeight define the rectangle, for example start 100 with width 50
        /// covering columns 100 to 149 if the width counts columns from the start. destImage has no
        /// In or Out marker, unlike srcImage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]        
        public static int updateDibDrawableBitmap([MarshalAs(UnmanagedType.I4)]int fullWidth, [MarshalAs(UnmanagedType.I4)]int fullHeight,
        [MarshalAs(UnmanagedType.I4)]int srcRowStride, [MarshalAs(UnmanagedType.I4)]int destRowStride, [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)]int bps, 
        [MarshalAs(UnmanagedType.I4)]int updateXStart, [MarshalAs(UnmanagedType.I4)]int updateWidth, 
        [MarshalAs(UnmanagedType.I4)]int updateYStart, [MarshalAs(UnmanagedType.I4)]int updateHeight, 
        [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]byte[]profileBuf, 
        [MarshalAs(UnmanagedType.I4)]int profileLen, string profileName, [In] PBuffer srcImage, PBuffer destImage)
        {
            // Sends the same profile triple as createDibDrawableBitmap (profileBuf, profileLen,
            // profileName), but without the pixelAverage, ratios and exps2 values.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("updateDibDrawableBitmap",
                 new object[] { fullWidth, fullHeight, srcRowStride, destRowStride, spp, bps, updateXStart, updateWidth, 
                updateYStart, updateHeight, profileBuf, profileLen, profileName, srcImage, destImage });
        }

        /*************** Metadata *******************/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int wrapMetadata([FileName] string fromFilename, string toFilename, string exivPath, string thumbFileName,
                                 string tmpFileNameIn, string softwareTag, int embedThumb, int removeWB)
        {            
            // All eight arguments are strings or ints, so nothing in the array can carry data
            // back. The caller sees only the returned code, plus whatever files are touched by
            // name. embedThumb and removeWB are ints rather than bools, so any non-zero value
            // passes through unchanged.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("wrapMetadata",
                new object[] { fromFilename, toFilename, exivPath, thumbFileName, tmpFileNameIn, softwareTag, embedThumb, removeWB});
        }

        /*************** readThumbnail *******************/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int readThumbnailIntoFile([FileName] string fromFilename, [FileName] string thumbFilename, [FileName] string exivPath)
        {
            // Three paths and no buffers. As with wrapMetadata, the int result is the caller's
            // only in-process signal.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("readThumbnailIntoFile", 
                new object[] { fromFilename, thumbFilename, exivPath});
        }

        /************* jpeg **************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetJpegInfo([FileName] string chemin, [Out] Int32[] imageInfo)
        {
            // The server name "infojpg" differs from the method name. imageInfo is the only
            // reference argument, so it is where any image information must come back.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("infojpg", new object[] {chemin, imageInfo});
        }

        /************* tiff **************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetTiffInfo([FileName] string chemin, [MarshalAs(UnmanagedType.I4)] int pages, [Out] Int32[] imageInfo)
        {
            // Sends "infotif" with the extra pages value between the path and the output array.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("infotif", new object[] { chemin, pages, imageInfo });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetTiffInfoMac([FileName] string nomfic, [Out] Int32[] tiffInfo)
        {
            // Same role as GetTiffInfo but sent as "getTiffInfo" and without a pages argument. The
            // two TIFF info wrappers are not interchangeable at the server.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("getTiffInfo", new object[] { nomfic, tiffInfo });
        }

        /************* psd **************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetPsdInfo([FileName] string chemin, [Out] Int32[] imageInfo)
        {
            // Sent as "getPsdInfo". imageInfo is the sole output reference.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("getPsdInfo", new object[] { chemin, imageInfo });
        }

        /************* bmp **************/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetBmpInfo([FileName] string chemin, [Out] Int32[] imageInfo)
        {
            // The method name says Bmp while the server name is "pmbmp_dim". Searches must use the
            // string to find the handler.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pmbmp_dim", new object[] { chemin, imageInfo });
        }
        /************* rgbe **************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetRgbeInfo([FileName] string chemin, [Out] float[] rgbwCoord, [Out] Int32[] imageInfo)
        {
            // Two output arrays, a float array and an int array, are sent in that order after the
            // path.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("rgbe_dim", 
                new object[] {chemin, rgbwCoord, imageInfo});
        }

        /************* exr **************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetExrInfo([FileName] string chemin, [Out] Int32[] imageInfo)
        {
            // Sent as "pmexr_dim". Like the other info wrappers it has one path and one int array.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pmexr_dim", new object[] { chemin, imageInfo });
        }

        /************* raw **************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetRawInfo([FileName] string chemin, [Out] float[] rgbwCoord, [Out] Int32[] imageInfo)
        {
            // Same argument shape as GetRgbeInfo (path, float array, int array) but a different
            // server name, "get_raw_info".
            return (Int32)ProcessingServerHandler.Instance.ServerCall("get_raw_info",
                new object[] { chemin, rgbwCoord, imageInfo });
        }         
        
        /************* exif **************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetExifData([FileName] string fileName, Int32 imageType, [Out] Int32[] exifBuf, [Out] Int32[] gpsBuf)
        {
            // imageType is a boxed int copy. exifBuf and gpsBuf are the arrays the server can
            // fill.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("get_exif_data", 
                new object[] { fileName, imageType, exifBuf, gpsBuf });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int get_exif_count([In] Int32[] exifBuf, [Out] Int32[] pExifCount, [Out] Int32[] pExifDataLen, 
            [In] Int32[] gpsBuf, [Out] Int32[] pGpsCount, [Out] Int32[] pGpsDataLen,
            [Out] Int32[] pModelLen, [Out] Int32[] pMakeLen, [Out] Int32[] pDateTimeLen, [Out] Int32[] pGpsDateLen,
            [Out] Int32[] pLensInfoLen, [Out] byte[] pMakeInfo)
        {
            // Every count and length is an Int32[] instead of an int. A boxed int could not carry
            // a value back, while an array slot written by the server is visible to the caller
            // afterwards. pMakeInfo is a byte array for text data.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("get_exif_count",
                new object[] { exifBuf, pExifCount, pExifDataLen, gpsBuf, pGpsCount, pGpsDataLen, pModelLen, pMakeLen, pDateTimeLen, 
                    pGpsDateLen, pLensInfoLen, pMakeInfo });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int write_exif_buf(int exifCount, int exifDataLen, int gpsCount, int gpsDataLen,
            int modelLen, int makeLen, int datetimeLen, int gpsDatestampLen, int orientationVal,
            [In] Int32[] exifBuf, [In] Int32[] gpsBuf,
            [In] byte[] pMakeInfo, [Out] byte[] exif_data_ptr)
        {
            // The counts and lengths passed in here are plain ints, matching what get_exif_count
            // returned through its one-element arrays. The two calls fit together in that order,
            // and exif_data_ptr is the output array.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("write_exif_buf",
                new object[] { exifCount, exifDataLen, gpsCount, gpsDataLen, modelLen, makeLen, datetimeLen, gpsDatestampLen, orientationVal,
                    exifBuf, gpsBuf, pMakeInfo, exif_data_ptr });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetRadianceMetadata([FileName] string fileName, [Out] Int32[] exifBuf)
        {
            // Sent as "extract_rgbe_exif". The Radiance name in the method is not in the string.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("extract_rgbe_exif", 
                new object[] { fileName, exifBuf });
        }

        /************* misc **************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetProfileName([MarshalAs(UnmanagedType.I4)] int profileLen, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]byte[] profileBuf,
                                [Out] byte[] profileName32)
        {
            // profileLen is passed separately from profileBuf. The server gets both, so the length
            // can be smaller than the array. profileName32 is the output.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("get_profile_name",
                new object[] { profileLen, profileBuf, profileName32 });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetEV([MarshalAs(UnmanagedType.I4)]Int32 nbImages, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] exifArray)
        {
            // nbImages comes first and exifArray second. The array carries no In or Out marker, so
            // it may be read, written or both.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("get_ev",
                new object[] {nbImages, exifArray});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GuessEV([MarshalAs(UnmanagedType.I4)] int isThumbnail, [MarshalAs(UnmanagedType.I4)]Int32 nbImages, [MarshalAs(UnmanagedType.R4)] float evSpacing,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] Int32[] averageBuffer, 
            [Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] exifArray)
        {
            // Sends isThumbnail, nbImages and evSpacing as boxed copies. averageBuffer is an input
            // in array form and exifArray is the output.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("guess_ev",
                new object[]{isThumbnail, nbImages, evSpacing, averageBuffer, exifArray});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ImageMedian([MarshalAs(UnmanagedType.I4)]Int32 nbImages, [MarshalAs(UnmanagedType.I4)] int width, [MarshalAs(UnmanagedType.I4)] int height,  
            [MarshalAs(UnmanagedType.I4)]int rowStride, [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bps,
            [In] PBuffer imageBuf, [Out]Int32[] averageBuffer)
        {
            // Sent as "mediane_images". Its averageBuffer output matches, by name and type, the
            // averageBuffer input of GuessEV.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("mediane_images",
                new object[] { nbImages, width, height, rowStride, spp, bps, imageBuf, averageBuffer });
        }
        
        /*************** Profile *******************/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ExtractColorProfile(string cheminBuf, [Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]byte[] profileBuf)
        {
            // Sent as "extract_profile". profileBuf is the only reference argument and so the only
            // place the profile bytes can come back.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("extract_profile",
                new object[]{cheminBuf, profileBuf});
        }

        /*************** IPTC *******************/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int AddIptcKeyword([MarshalAs(UnmanagedType.I4)] int lenIn, 
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]byte[] iptcBufIn,
            [MarshalAs(UnmanagedType.I4)] int lenKeyword, string strKeyword,
            [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]byte[] iptcBufOut)
        {
            // The input and output IPTC buffers are separate arrays, so the original buffer is
            // left for the server to read while the result goes to iptcBufOut. lenIn and
            // lenKeyword are passed explicitly beside their data.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("add_iptc_keyword",
                new object[] { lenIn, iptcBufIn, lenKeyword, strKeyword, iptcBufOut });
        }

        /*************** Readers *******************/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ReadJpegFileAsDib([FileName]string chemin, [MarshalAs(UnmanagedType.I4)]int rowStride, [Out] PBuffer image, long offset)
        {
            // offset is a long, allowing positions in image past 2 GB. rowStride is passed with it
            // so the server gets the row spacing to use in the destination.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("PMreadjpg4dib",
                new object[] { chemin, rowStride, image, offset });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ReadJpegFile([FileName]string chemin, [Out] PBuffer image, long offset)
        {
            // The "flat" variant has no rowStride argument, unlike ReadJpegFileAsDib. The two
            // names map to the server strings "PMreadjpgflat" and "PMreadjpg4dib".
            return (Int32)ProcessingServerHandler.Instance.ServerCall("PMreadjpgflat",
                new object[] { chemin, image, offset });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ReadTiffFileAsDib([FileName] string chemin, [MarshalAs(UnmanagedType.I4)] int pages, [MarshalAs(UnmanagedType.I4)] int iMax, [MarshalAs(UnmanagedType.I4)] int jMax,
            [MarshalAs(UnmanagedType.I4)]int rowStride, [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bps, [Out]PBuffer image, long offset)
        {
            // The iMax and jMax dimensions, spp and bps all go through beside pages. offset is a
            // long for large destination positions.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("PMreadtif4dib",
                new object[] { chemin, pages, iMax, jMax, rowStride, spp, bps, image, offset });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ReadTiffFile([FileName] string chemin, [MarshalAs(UnmanagedType.I4)] int pages, [MarshalAs(UnmanagedType.I4)] int iMax, [MarshalAs(UnmanagedType.I4)] int jMax,
            [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bps, [Out] PBuffer image, long offset)
        {
            // Same as ReadTiffFileAsDib without rowStride. The server string ends in "flat"
            // instead of "4dib".
            return (Int32)ProcessingServerHandler.Instance.ServerCall("PMreadtifflat",
                new object[] { chemin, pages, iMax, jMax, spp, bps, image, offset });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ReadPsdFile([MarshalAs(UnmanagedType.I4)]int isRGB, [FileName]string nomfic, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] psdInfo, long row,
            [Out]PBuffer outBuf, long offset)
        {
            // isRGB is an int flag and comes first. row and offset are both long, and psdInfo is
            // an int array marked In.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("load_psd",
                new object[] { isRGB, nomfic, psdInfo, row, outBuf, offset });
        }

        /*** RAD ***/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ReadRadianceFileWithLoadingInMem([FileName] string chemin, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] imageInfo, [Out]PBuffer image)
        {
            // Sent as "decomp_rle". The in-memory Radiance reader and the disk reader below take
            // identical arguments and differ only in the server name.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("decomp_rle",
                new object[] { chemin, imageInfo, image });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ReadRadianceFileFromDisk([FileName] string chemin, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] imageInfo, [Out]PBuffer image)
        {
            // Same three arguments as ReadRadianceFileWithLoadingInMem, sent as "decomp2".
            return (Int32)ProcessingServerHandler.Instance.ServerCall("decomp2",
                new object[] { chemin, imageInfo, image });
        }

        /*** EXR ***/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ReadExrFile([FileName] string chemin, [Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] pixDim, [Out] PBuffer image)
        {
            // pixDim is a float output array filled beside the image buffer.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pmexr_read",
                new object[] { chemin, pixDim, image });
        }

        /*** FIXED POINT TIFF ***/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int FloatingPointTiff2Rgbe([FileName] String chemin, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] tiffInfo, 
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] pixMin, 
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] pixMax, 
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] pixMoy, [Out]PBuffer image)
        {
            // The method name says Tiff2Rgbe while the server name is "fp2rgbe". pixMin, pixMax
            // and pixMoy are three separate float arrays, so their lengths are set by the caller.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("fp2rgbe",
                new object[] { chemin, tiffInfo, pixMin, pixMax, pixMoy, image });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int rgbe2fp([MarshalAs(UnmanagedType.I4)] Int32 iMax, [MarshalAs(UnmanagedType.I4)] Int32 jMax, [MarshalAs(UnmanagedType.I4)] Int32 rowOut,
                    [MarshalAs(UnmanagedType.I4)] Int32 needNormalise, [MarshalAs(UnmanagedType.R4)] float normaliseFactor, [MarshalAs(UnmanagedType.I4)] Int32 convertToHalf,
                    [In] PBuffer rgbe, [Out] PBuffer fpRes)
        {
            // needNormalise and convertToHalf are int flags. normaliseFactor is a float sent as a
            // boxed copy.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("rgbe2fp",
                new object[] { iMax, jMax, rowOut, needNormalise, normaliseFactor, convertToHalf, rgbe, fpRes });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int raw_convert(int nbProc, [FileName] string nomfic, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeConst = 26)] Int32[] rawConvParam,
                    Int32[] rawInfo, [MarshalAs(UnmanagedType.I4)] Int32 rowOut, [MarshalAs(UnmanagedType.I4)] Int32 isBGR,
                    [MarshalAs(UnmanagedType.I4)] int applySRGB, [Out] PBuffer pImage, long offset)
        {
            // rawConvParam is documented with SizeConst 26 for interop metadata. Through this
            // path, though, the array travels as is, so the caller's allocation decides its
            // length. offset is a long position in pImage.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("raw_convert",
                new object[] { nbProc, nomfic, rawConvParam, rawInfo, rowOut, isBGR, applySRGB, pImage, offset });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ReproduceRgbe([MarshalAs(UnmanagedType.I4)] Int32 w, [MarshalAs(UnmanagedType.I4)] Int32 h, [MarshalAs(UnmanagedType.I4)] Int32 rowStride,
                [MarshalAs(UnmanagedType.R4)] float pixelAverage, [In] PBuffer srcImage, [Out] PBuffer destImage)
        {
            // Sent as "rgbe_rep". pixelAverage is the one float value, with the source and
            // destination buffers after it.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("rgbe_rep",
                 new object[] { w, h, rowStride, pixelAverage, srcImage, destImage });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetInfoHdrHisto([In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] pixDim, [MarshalAs(UnmanagedType.I4)] int bps, 
            [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] Int32[] histo32, 
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] info32)
        {
            // Sent as "hist32info". info32 carries no In or Out marker although it follows the
            // input arrays.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("hist32info",
                 new object[] { pixDim, bps, histo32, info32 });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetHdrHistogram([MarshalAs(UnmanagedType.I4)] int w, [MarshalAs(UnmanagedType.I4)] int h, [In] PBuffer image,
            [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] pixDim, Int32[] histogram)
        {
            // Sent as "getHisto32". The histogram array is last and has no direction marker.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("getHisto32",
                 new object[] { w, h, image, pixDim, histogram });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetHistogram16(int w, int h, int rowStride, int spp, [In] PBuffer pImage,
            [Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] pixDim, Int32[] histoLinear)
        {
            // pixDim is marked Out here, while GetHdrHistogram marks its pixDim as In. The same
            // name is an output in this call and an input in that one.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("hist16",
                 new object[] { w, h, rowStride, spp, pImage, pixDim, histoLinear });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetHistogramBrightness(int w, int h, int rowStride, int spp, int bps, [In] PBuffer pImage, Int32[] histoLinear)
        {
            // Sent as "histlum". histoLinear is one array for all channels, unlike
            // GetHistogramColor's three.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("histlum",
                 new object[] { w, h, rowStride, spp, bps, pImage, histoLinear });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetHistogramColor(Int32 w, Int32 h, Int32 rowStride, Int32 spp, Int32 bps, [In] PBuffer pImage, Int32[] histoR, Int32[] histoG, Int32[] histoB)
        {
            // Three separate arrays for R, G and B, in that order. Swapping arguments at a call
            // site would silently swap channels.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("histcolors",
                 new object[] { w, h, rowStride, spp, bps, pImage, histoR, histoG, histoB });
        }        

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int Histo4Preview([MarshalAs(UnmanagedType.I4)] Int32 w, [MarshalAs(UnmanagedType.I4)] Int32 h, [MarshalAs(UnmanagedType.I4)] Int32 spp,
            [MarshalAs(UnmanagedType.I4)] Int32 isBgr, [MarshalAs(UnmanagedType.I4)] Int32 rowStride, [In] PBuffer inImage8, Int32[] pHisto)
        {
            // isBgr is an int flag placed before rowStride. This order differs from several other
            // wrappers that put rowStride first.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("histo4preview",
                 new object[] { w, h, spp, isBgr, rowStride, inImage8, pHisto });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetRgbwToMatrix([In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] rgbwCoords, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] rgbMatrix)
        {
            // Sent as "rgbw2matrix". The output matrix comes back through rgbMatrix, which
            // GetInToOutMatrix takes as its input.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("rgbw2matrix",
                 new object[] { rgbwCoords, rgbMatrix });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetInToOutMatrix([In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] rgbMatrix,
                        [Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] inToOutMatrix)
        {
            // Reads rgbMatrix and fills inToOutMatrix, so the pair runs GetRgbwToMatrix first and
            // this second.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("rgb_in2out",
                 new object[] { rgbMatrix, inToOutMatrix });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ZoomImage([MarshalAs(UnmanagedType.R4)] float factor, int inWidth, int inHeight, int inRowStride,
                int outWidth, int outHeight, int outRowStride, int spp, int bps, [In] PBuffer inImage, [Out] PBuffer outImage)
        {
            // Sent as "zoom2". factor is a float sent first, followed by full input and output
            // geometry, so the output size is given explicitly and not derived from factor here.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("zoom2",
                 new object[] { factor, inWidth, inHeight, inRowStride, outWidth, outHeight, outRowStride, spp, bps, inImage, outImage });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int from16to8([MarshalAs(UnmanagedType.I4)] int iMax, [MarshalAs(UnmanagedType.I4)] int jMax,
            [MarshalAs(UnmanagedType.I4)] int sppIn,[MarshalAs(UnmanagedType.I4)] int bpr, PBuffer imageData, long offset)
        {
            // One buffer with one long offset and no separate destination. The conversion targets
            // imageData itself.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("from16to8",
                 new object[] { iMax, jMax, sppIn, bpr, imageData, offset });
        }	

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int from16to8copy([MarshalAs(UnmanagedType.I4)] int iMax, [MarshalAs(UnmanagedType.I4)] int jMax,
            [MarshalAs(UnmanagedType.I4)] int sppIn, [MarshalAs(UnmanagedType.I4)] int bpr, [In]PBuffer srcImageData, long srcOffset,
            [Out]PBuffer destImageData, long destOffset)
        {
            // The copying form of from16to8 takes separate source and destination buffers, each
            // with its own long offset.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("from16to8copy",
                 new object[] { iMax, jMax, sppIn, bpr, srcImageData, srcOffset, destImageData, destOffset });
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int SliderToParam([MarshalAs(UnmanagedType.I4)] int valClip
                                        , [MarshalAs(UnmanagedType.R8)] double valPower)
        {
            // valClip is an int here while ParamToSlider takes it as a float. The boxed types
            // differ between the two server calls.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("slider2param",
                 new object[] { valClip, valPower });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ParamToSlider([MarshalAs(UnmanagedType.R4)] float valClip
                                        , [MarshalAs(UnmanagedType.R8)] double valPower)
        {
            // Both values go as boxed float and double copies. The only result is the returned
            // int.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("param2slider",
                 new object[] { valClip, valPower });
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int Average([MarshalAs(UnmanagedType.I4)] int nbProc, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 3)] float[] fusionParam,
                                [In] PBuffer localAdjustmentMap, long localMapOffset, 
                               [MarshalAs(UnmanagedType.I4)] int kMax, [MarshalAs(UnmanagedType.LPStruct)] dim_param_struct dimParam,
                               [In] PBuffer pImage, [Out]PBuffer resImage, long resImageOffset)
        {
            // Sent as "moyenne". dimParam is boxed as an object, so the server receives a snapshot
            // and any changes it makes do not reach the caller's variable.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("moyenne",
                 new object[] { nbProc, fusionParam, localAdjustmentMap, localMapOffset, kMax, dimParam,
                pImage, resImage, resImageOffset});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int HSAuto([MarshalAs(UnmanagedType.I4)] int kMax, [MarshalAs(UnmanagedType.I4)] int iMax0,
                            [MarshalAs(UnmanagedType.I4)] int jMax0, [MarshalAs(UnmanagedType.I4)] int rowOut,
                            [MarshalAs(UnmanagedType.I4)] int rgb2bgr, [MarshalAs(UnmanagedType.I4)] int bpsIn,
                            [MarshalAs(UnmanagedType.I4)] int bpsOut, [MarshalAs(UnmanagedType.I4)] int spp0, 
                            PBuffer workBuf, long workBufOffset,
                            [In] PBuffer imagesBuf, [Out] PBuffer resImage, long resImageOffset)
        {
            // Thirteen arguments with two buffer/offset pairs, workBuf with workBufOffset and
            // resImage with resImageOffset. imagesBuf has no offset.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("hsauto",
                 new object[] { kMax, iMax0, jMax0, rowOut, rgb2bgr, bpsIn, bpsOut, spp0,
                    workBuf, workBufOffset, imagesBuf, resImage, resImageOffset });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int HS2images([MarshalAs(UnmanagedType.I4)] int nbProc, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 3)] float[] fusionParam,
                                [In] PBuffer localAdjustmentMap, Int64 localMapOffset, 
                                    [MarshalAs(UnmanagedType.I4)] int kMax, [MarshalAs(UnmanagedType.LPStruct)] dim_param_struct dimParam,
                                    [In] PBuffer inImages, [Out] PBuffer resImage, Int64 resImageOffset)
        {
            // Uses Int64 for both offsets, which is the same type as long in the sibling wrappers,
            // so values pass unchanged.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_combi_2images",
                 new object[] { nbProc, fusionParam, localAdjustmentMap, localMapOffset, kMax, dimParam, inImages, 
                    resImage, resImageOffset });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int HSIntensive([MarshalAs(UnmanagedType.I4)] int nbProc, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 3)] float[] fusionParam,
                                [In] PBuffer localAdjustmentMap, long localMapOffset,
                                [MarshalAs(UnmanagedType.I4)] int kMax, [MarshalAs(UnmanagedType.LPStruct)] dim_param_struct dimParam,                                
                                PBuffer memProcessingWork, long workOffset, 
                                [In] PBuffer inImages, [Out] PBuffer resImage, long resImageOffset)
        {
            // Like HS2images plus memProcessingWork and workOffset inserted after dimParam.
            // Positions after the insertion move by two.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_combi_intensive",
                 new object[] { nbProc, fusionParam, localAdjustmentMap, localMapOffset, kMax, dimParam, memProcessingWork, workOffset, inImages, resImage, resImageOffset });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_combi_realistic([FileName][MarshalAs(UnmanagedType.LPStruct)] optim_param_struct optimParam, 
                                        [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] realisticParam,
                                        [MarshalAs(UnmanagedType.I4)] int iMax, [MarshalAs(UnmanagedType.I4)] int jMax,
                                        [MarshalAs(UnmanagedType.I4)] int rowOut, [MarshalAs(UnmanagedType.I4)] int rgb2bgr,
                                        [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bpsIn,
                                        [MarshalAs(UnmanagedType.I4)] int bpsOut, [MarshalAs(UnmanagedType.I4)] int bitDepthPoids,
                                        [In] PBuffer fusedResult, [In] PBuffer darkImage, long darkOffset, 
                                        [Out] PBuffer resImage, 
                                        QuarevelCallbacks.ProgressCallback callback)
        {
            // The progress callback is sent as a delegate reference. It stays reachable while the
            // array exists, which lasts until ServerCall returns, so keeping it alive longer is up
            // to the caller.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_combi_realistic",
                 new object[] { optimParam, realisticParam, iMax, jMax, rowOut, rgb2bgr, spp, bpsIn, bpsOut, bitDepthPoids,
                                fusedResult, darkImage, darkOffset, resImage, callback});
        }

        /// <summary>
        /// Adds origImgSizeX and origImgSizeY after jMax compared with pm_combi_realistic. The
        /// server name also gains the "_loupe" suffix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_combi_realistic_loupe([FileName][MarshalAs(UnmanagedType.LPStruct)] optim_param_struct optimParam,
                                        [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] realisticParam,
                                        [MarshalAs(UnmanagedType.I4)] int iMax, [MarshalAs(UnmanagedType.I4)] int jMax,
                                        [MarshalAs(UnmanagedType.I4)] int origImgSizeX,					///< Original image width	
                                        [MarshalAs(UnmanagedType.I4)] int origImgSizeY,					///< Original image height	
                                        [MarshalAs(UnmanagedType.I4)] int rowOut, [MarshalAs(UnmanagedType.I4)] int rgb2bgr,
                                        [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bpsIn,
                                        [MarshalAs(UnmanagedType.I4)] int bpsOut, [MarshalAs(UnmanagedType.I4)] int bitDepthPoids,
                                        [In] PBuffer fusedResult, [In] PBuffer darkImage, long darkOffset,
                                        [Out] PBuffer resImage,
                                        QuarevelCallbacks.ProgressCallback callback)
        {
            // Seventeen arguments in declared order. The two original-size values sit at positions
            // five and six.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_combi_realistic_loupe",
                 new object[] { optimParam, realisticParam, iMax, jMax, origImgSizeX, origImgSizeY, rowOut, rgb2bgr, spp, bpsIn, bpsOut, bitDepthPoids,
                                fusedResult, darkImage, darkOffset, resImage, callback});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int init_realistic_param([Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] realisticParam)
        {
            // realisticParam is the only argument and is marked Out, so the caller gets the
            // parameter values through that array.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("init_realistic_param",
                 new object[] { realisticParam });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int LoadImagesBufferFlat([MarshalAs(UnmanagedType.I4)] int imageIndex, [MarshalAs(UnmanagedType.I8)] long imagesSize,                                
                                    [In]PBuffer sourceImage, [Out]PBuffer imagesBuffer)
        {
            // imagesSize is a long marked I8, and imageIndex comes first. Server name "loadbuf".
            return (Int32)ProcessingServerHandler.Instance.ServerCall("loadbuf",
                 new object[] { imageIndex, imagesSize, sourceImage, imagesBuffer });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int LoadImagesBuffer([MarshalAs(UnmanagedType.I4)] int imageIndex, [MarshalAs(UnmanagedType.I4)] int width, [MarshalAs(UnmanagedType.I4)] int height,
                                           [MarshalAs(UnmanagedType.I4)] int rowStride, [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bps,
                                  [In]PBuffer sourceImage, [Out]PBuffer imagesBuffer)
        {
            // The row-based form, sent as "loadrows", passes full geometry instead of a byte size.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("loadrows",
                 new object[] { imageIndex, width, height, rowStride, spp, bps, sourceImage, imagesBuffer });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int load_buffer(string fileName, [Out] PBuffer buffer, Int64 size, [Out] IntPtr[] amountRead)
        {
            // amountRead is an IntPtr array, so the server can report a pointer-sized count
            // through its slots.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("load_buffer",
                 new object[] { fileName, buffer, size, amountRead });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int save_buffer(string fileName, [In] PBuffer buffer, Int64 size)
        {
            // size is an Int64 byte count sent beside the buffer. The return value is the only
            // result.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("save_buffer",
                 new object[] { fileName, buffer, size });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_hdr_merge(QuarevelCallbacks.ProgressCallback callback, [MarshalAs(UnmanagedType.I4)] int isBatch,
                                       [MarshalAs(UnmanagedType.I4)] int kMax, [MarshalAs(UnmanagedType.I4)] int iMax,
                                       [MarshalAs(UnmanagedType.I4)] int jMax, [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bps,
                                       [MarshalAs(UnmanagedType.I4)] int curveType, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = (int)IDim.MAXDIY)] float[] linearisationCurve, 
                                       [MarshalAs(UnmanagedType.R4)] float evSpacing, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[]exposureTimes,
                                       [In] PBuffer sourcePhotos, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = (int)IDim.CNT_STATISTICS)] float[] minMaxMoy,
                                       [Out] PBuffer resImage, [MarshalAs(UnmanagedType.I8)] long resOffset)
        {
            // The callback is the first argument here, while most wrappers put it last.
            // linearisationCurve and minMaxMoy carry SizeConst values from IDim that only describe
            // interop, not the arrays actually passed.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_hdr_merge",
                        new object[]{callback, isBatch, kMax, iMax, jMax, spp, bps, curveType,linearisationCurve, evSpacing, 
                            exposureTimes, sourcePhotos, minMaxMoy, resImage, resOffset});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_fusion5([FileName][MarshalAs(UnmanagedType.LPStruct)]optim_param_struct optimParam,
                    QuarevelCallbacks.ProgressCallback callback, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] fusionParam,
                    [In] PBuffer localAdjustmentMap, long localMapOffset,
                     [MarshalAs(UnmanagedType.I4)] int kMax, [MarshalAs(UnmanagedType.LPStruct)] dim_param_struct dimParam,
                    [MarshalAs(UnmanagedType.I4)] int bitDepthPoids, [MarshalAs(UnmanagedType.I4)] int bitDepthFusion,
                    [MarshalAs(UnmanagedType.I4)] int is360, float evSpacing, [In]float[] exposureTimes,
                    PBuffer workBuf, long workBufOffset,
                    [In] PBuffer origImagesBuffer, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] indexFixedExpo,
                    [In] PBuffer ghostMask, [MarshalAs(UnmanagedType.I8)] Int64 lenPreallocatedMemory,
                    [Out] PBuffer resImage, [MarshalAs(UnmanagedType.I8)] long resImageOffset)
        {
            // Twenty arguments. lenPreallocatedMemory and the ghostMask buffer come between
            // indexFixedExpo and resImage, so ordering mistakes are easy to make here.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_fusion5",
                 new object[] { optimParam, callback, fusionParam, localAdjustmentMap, localMapOffset, kMax, dimParam, bitDepthPoids, bitDepthFusion, is360, evSpacing,
                                exposureTimes, workBuf, workBufOffset, origImagesBuffer, indexFixedExpo, ghostMask, lenPreallocatedMemory, resImage, resImageOffset});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int has_same_hdr_settings([MarshalAs(UnmanagedType.I4)] int tmMethod,
                                                 [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] currentParam,
                                                 [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] newParam)
        {
            // tmMethod plus two parameter arrays. The int result is how the server reports the
            // comparison.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("has_same_hdr_settings",
                 new object[] { tmMethod, currentParam, newParam });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int rescale_adjustment_map(int wIn, int hIn, int wOut, int hOut, int is360, [In] PBuffer mapIn, [Out] PBuffer mapOut)
        {
            // is360 is an int flag placed between the output size and the maps.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("rescale_adjustment_map",
                 new object[] { wIn, hIn, wOut, hOut, is360, mapIn, mapOut});
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int brush_selection_preview( [MarshalAs(UnmanagedType.I4)] int binaryMask, [MarshalAs(UnmanagedType.I4)] int nExpo, 
                                                   [MarshalAs(UnmanagedType.I4)] int wImage, [MarshalAs(UnmanagedType.I4)] int hImage, 
                                                   [MarshalAs(UnmanagedType.I4)] int rowIn, [MarshalAs(UnmanagedType.I4)] int rowOut, 
                                                   [MarshalAs(UnmanagedType.I4)] int spp, [In] PBuffer imagesBuffer,
                                                   [In] PBuffer ghost, [Out] PBuffer resImage)
        {
            // The first argument is binaryMask, an int flag. Ghost and image buffers are inputs,
            // and resImage is the output.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("brush_selection_preview",
                 new object[] { binaryMask, nExpo, wImage, hImage, rowIn, rowOut, spp, imagesBuffer, ghost, resImage });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]       		        
        public static int pm_deghost([FileName] [MarshalAs(UnmanagedType.LPStruct)] optim_param_struct optimParam,
                                     QuarevelCallbacks.ProgressCallback callback, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] deghostParam,
                                     [MarshalAs(UnmanagedType.I4)] int nExpo, [MarshalAs(UnmanagedType.I4)] int wImage, [MarshalAs(UnmanagedType.I4)] int hImage,
            	                     [MarshalAs(UnmanagedType.I4)] int rowOut, [MarshalAs(UnmanagedType.I4)] int rgb2bgr, [MarshalAs(UnmanagedType.I4)] int spp,
                                     [MarshalAs(UnmanagedType.I4)] int bps, [MarshalAs(UnmanagedType.I4)] int val2, [MarshalAs(UnmanagedType.I4)] int val3,
                                     [MarshalAs(UnmanagedType.I4)] int val4, [MarshalAs(UnmanagedType.I8)] long val5, [MarshalAs(UnmanagedType.I4)] int bidon,
                                     [MarshalAs(UnmanagedType.R4)] float evSpacing, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] exposureTimes, [In] PBuffer imagesBuffer,
                                     [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] Int32[] indexFixedExpo,
                                     [In] PBuffer ghost, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = (int)IDim.CNT_STATISTICS)] float[] minMaxMoy, 
                                     [Out] PBuffer resImage)
        {
            // The argument list includes val2, val3, val4, val5 and bidon, sent as is. val5 is a
            // long while the others are ints, so their positions and types must match the server
            // side.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_deghost",
                 new object[] { optimParam, callback, deghostParam, nExpo, wImage, hImage, rowOut, rgb2bgr, spp, bps, val2, val3, val4, val5, bidon, evSpacing, exposureTimes,
                              imagesBuffer, indexFixedExpo, ghost, minMaxMoy, resImage });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_ghost_detect([In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] deghotingParam, 
                                      int kMax, int iMax, int jMax, int spp, int bps, int isBGR, float evSpacing,
                                      [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] exposureTimes,
                                      [In] PBuffer sourceImages, [Out] PBuffer ghost)
        {
            // Sent as "pm_ghost_detect". sourceImages is an input and ghost is the output buffer.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_ghost_detect",
                 new object[] { deghotingParam, kMax, iMax, jMax, spp, bps, isBGR, evSpacing, exposureTimes, 
                                sourceImages, ghost });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int getWellExposedCount([MarshalAs(UnmanagedType.I4)] int rowStride, [MarshalAs(UnmanagedType.I4)] int h, 
                                               [MarshalAs(UnmanagedType.R4)] float xStart, [MarshalAs(UnmanagedType.R4)] float yStart, 
                                               [MarshalAs(UnmanagedType.R4)] float xEnd, [MarshalAs(UnmanagedType.R4)] float yEnd, 
                                               [MarshalAs(UnmanagedType.I4)] int kMax, [MarshalAs(UnmanagedType.I4)] int noiseLevel,                                               
                                               [MarshalAs(UnmanagedType.I4)] int saturationLevel,
                                               [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.SysInt)] IntPtr[] cntWellExposed,
                                               [In] PBuffer imageBuffer)
        {
            // cntWellExposed is an IntPtr array, giving pointer-sized counts. The float
            // coordinates describe a rectangle from (xStart, yStart) to (xEnd, yEnd).
            return (Int32)ProcessingServerHandler.Instance.ServerCall("getWellExposedCount",
                 new object[] { rowStride, h, xStart, yStart, xEnd, yEnd, kMax, noiseLevel, saturationLevel, cntWellExposed, imageBuffer});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int write_ghost_mask([FileName] string filename, [MarshalAs(UnmanagedType.I4)] int viewWidth, [MarshalAs(UnmanagedType.I4)] int viewHeight,
            [MarshalAs(UnmanagedType.I4)] int numberOfPaths, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] indexPhotoForPath, 
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] nbPointsForPath, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] pointsCoordForPath)                       
        {
            // The three int arrays describe the paths. nbPointsForPath gives per-path counts that
            // should add up to the number of points in pointsCoordForPath.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("write_ghost_mask",
                 new object[] { filename, viewWidth, viewHeight, numberOfPaths, indexPhotoForPath, nbPointsForPath, pointsCoordForPath });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int get_mask_info([FileName] string filename, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeConst = 1)] Int32[] pViewWidth, 
                                        [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeConst = 1)] Int32[] pViewHeight, 
                                        [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeConst = 1)] Int32[] pNbPaths)
        {
            // Each output is a one-element array, the same way get_exif_count returns scalar
            // values through arrays.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("get_mask_info",
                 new object[] { filename, pViewWidth, pViewHeight, pNbPaths });            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int get_mask_data([FileName] string filename, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] Int32[] indexPhotoForPath,
                                         [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] Int32[] nbPointsForPath,
                                         [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] Int32[] pointsCoordForPath)
        {
            // The caller must size the three arrays before the call, for example using the counts
            // from get_mask_info, because nothing here allocates them.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("get_mask_data",
                 new object[] { filename, indexPhotoForPath, nbPointsForPath, pointsCoordForPath });     
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int fClassementCroissant([MarshalAs(UnmanagedType.I4)] int kMax, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = (int)IDim.MAXNIM)] float[] fmoy, 
                        [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeConst = (int)IDim.MAXNIM)] Int32[] outOrdre)
        {
            // fmoy and outOrdre are described with SizeConst MAXNIM, but kMax is what the server
            // receives as the count.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("fClassementCroissant",
                 new object[] { kMax, fmoy, outOrdre });     
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int downsample_decimate([MarshalAs(UnmanagedType.I4)] int wIn, [MarshalAs(UnmanagedType.I4)] int hIn, [MarshalAs(UnmanagedType.I4)] int wOut,
            [MarshalAs(UnmanagedType.I4)] int hOut, [MarshalAs(UnmanagedType.I4)] int sppIn, [MarshalAs(UnmanagedType.I4)] int sppOut, [MarshalAs(UnmanagedType.I4)] int bpsIn, [MarshalAs(UnmanagedType.I4)] int bpsOut,
            [MarshalAs(UnmanagedType.I4)] int rowIn0, [MarshalAs(UnmanagedType.I4)] int rowOut0, [In]PBuffer imageIn, [MarshalAs(UnmanagedType.I8)] long inOffset, [Out]PBuffer imageOut, [MarshalAs(UnmanagedType.I8)] long outOffset)
        {
            // Fourteen values, with separate spp and bps for input and output and long offsets for
            // both buffers.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("downsample_decimate",
                 new object[] { wIn, hIn, wOut, hOut, sppIn, sppOut, bpsIn, bpsOut, rowIn0, rowOut0, imageIn, inOffset, imageOut, outOffset });     
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int CalculateCurve([MarshalAs(UnmanagedType.I4)] int nbImages, [MarshalAs(UnmanagedType.I4)] int width, [MarshalAs(UnmanagedType.I4)] int height, 
            [MarshalAs(UnmanagedType.I4)] int bps, [MarshalAs(UnmanagedType.I4)] int spp, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] deltaT, 
            [In] PBuffer imagesBuffer, [Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = (int)IDim.MAXDIY)] float[] curve)
        {
            // Sent as "calc_courbe". deltaT is the float input array and curve is the output.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("calc_courbe",
                 new object[] { nbImages, width, height, bps, spp, deltaT, imagesBuffer, curve });     
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int fillRowStride([MarshalAs(UnmanagedType.I4)] int w, [MarshalAs(UnmanagedType.I4)] int h, 
                                        [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bps, 
                                        [MarshalAs(UnmanagedType.I4)] int inRowStride, [MarshalAs(UnmanagedType.I4)] int outRowStride, 
                                        [In] PBuffer flatBuffIn, [Out] PBuffer stridedBuff)
        {
            // Input and output strides are separate, so the copy can add or remove row padding.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("fillRowStride",
                 new object[] { w, h, spp, bps, inRowStride, outRowStride, flatBuffIn, stridedBuff });     
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int getTonemappedRep([MarshalAs(UnmanagedType.I4)] int wPreview, [MarshalAs(UnmanagedType.I4)] int hPreview,
                                            [MarshalAs(UnmanagedType.R4)] float hdrScaling,
                                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = (int)IDim.MAXLUM)] float[] expLUT, 
                                            [In] PBuffer hdrBuf, [Out] PBuffer ldrBuf)                                    
        {
            // hdrScaling is a float and expLUT a float array placed before the two buffers.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("getTonemappedRep",
                 new object[] { wPreview, hPreview, hdrScaling, expLUT, hdrBuf, ldrBuf });     
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int copyImageRows([MarshalAs(UnmanagedType.I4)] int numRows, [MarshalAs(UnmanagedType.I4)] int copyRowStrideBytes, 
                                            [MarshalAs(UnmanagedType.I4)] int srcRowStrideBytes, [MarshalAs(UnmanagedType.I4)] int destRowStrideBytes, 
                                            [In] PBuffer srcImage, [Out] PBuffer destImage)
        {
            // All stride values are byte counts per their names, and numRows comes first.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("copyImageRows",
                 new object[] { numRows, copyRowStrideBytes, srcRowStrideBytes, destRowStrideBytes, srcImage, destImage });     
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int copyAndConvertImageRows([MarshalAs(UnmanagedType.I4)] int iMax, [MarshalAs(UnmanagedType.I4)] int jMax, 
            [MarshalAs(UnmanagedType.I4)] int srcRowStride, [MarshalAs(UnmanagedType.I4)] int destRowStride, 
            [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bps, [MarshalAs(UnmanagedType.I4)] int rgbTobgr,
            [In] PBuffer srcImage, [Out] PBuffer destImage)
        {
            // Overload without offsets, sent as "copyAndConvertImageRows". The C# overload
            // resolves at compile time by argument count.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("copyAndConvertImageRows",
                 new object[] { iMax, jMax, srcRowStride, destRowStride, spp, bps, rgbTobgr, srcImage, destImage });     
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int copyAndConvertImageRows([MarshalAs(UnmanagedType.I4)] int iMax, [MarshalAs(UnmanagedType.I4)] int jMax,
            [MarshalAs(UnmanagedType.I4)] int srcRowStride, [MarshalAs(UnmanagedType.I4)] int destRowStride,
            [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bps, [MarshalAs(UnmanagedType.I4)] int rgbTobgr,
            [In] PBuffer srcImage, long srcOffset, [Out] PBuffer destImage, long destOffset)
        {
            // Overload with long offsets, sent under a separate string ending in "__2", so the
            // server receives two distinct names for the two overloads.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("copyAndConvertImageRows__2",
                 new object[] { iMax, jMax, srcRowStride, destRowStride, spp, bps, rgbTobgr, srcImage, srcOffset, destImage, destOffset });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int generateOriginalFrom16Bit([MarshalAs(UnmanagedType.I4)] int w, [MarshalAs(UnmanagedType.I4)] int h,
                                [MarshalAs(UnmanagedType.I4)] int srcRowStride, [MarshalAs(UnmanagedType.I4)] int destRowStride, 
                                [MarshalAs(UnmanagedType.I4)] int spp, 
                                [In] PBuffer srcImage, [Out] PBuffer destImage)
        {
            // Seven arguments, with no bps because the 16-bit source depth is fixed by the
            // method's purpose.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("generateOriginalFrom16Bit",
                 new object[] { w, h, srcRowStride, destRowStride, spp, srcImage, destImage });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int generateOriginalFromHDR([MarshalAs(UnmanagedType.I4)] int w, [MarshalAs(UnmanagedType.I4)] int h, 
                                [MarshalAs(UnmanagedType.I4)] int destRowStride, [MarshalAs(UnmanagedType.I4)] int spp, 
                                [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = (int)IDim.MAXLUM)] float[] expLut, 
                                [MarshalAs(UnmanagedType.R4)] float gamma, [MarshalAs(UnmanagedType.R4)] float valClip, [MarshalAs(UnmanagedType.R4)] float ech, 
                                [In] PBuffer srcImage, [Out] PBuffer destImage)
        {
            // gamma, valClip and ech are floats placed between expLut and the buffers.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("generateOriginalFromHDR",
                 new object[] { w, h, destRowStride, spp, expLut, gamma, valClip, ech, srcImage, destImage });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int createFakeExposures([MarshalAs(UnmanagedType.I4)] int nbProc, [MarshalAs(UnmanagedType.I4)] int wImage, [MarshalAs(UnmanagedType.I4)] int hImage, 
                                            [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int isBGR, [MarshalAs(UnmanagedType.I4)] int rowStride0,
                                            [MarshalAs(UnmanagedType.I4)] int bpsIn, [MarshalAs(UnmanagedType.I4)] int bpsOut, [In] PBuffer inImage, [Out]PBuffer outImage, QuarevelCallbacks.ProgressCallback callback)
        {
            // The callback comes last, after the output buffer.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("createFakeExposures",
                 new object[] { nbProc, wImage, hImage, spp, isBGR, rowStride0, bpsIn, bpsOut, inImage, outImage, callback });     
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int enhanceRawConvertedImage([MarshalAs(UnmanagedType.I4)] int nbProc, [MarshalAs(UnmanagedType.I4)] int wImage, [MarshalAs(UnmanagedType.I4)] int hImage, 
                                            [MarshalAs(UnmanagedType.I4)] int rowStride, [MarshalAs(UnmanagedType.I4)] int bps,
                                            [MarshalAs(UnmanagedType.R4)] float rawColorScalingNoHL, [MarshalAs(UnmanagedType.R4)] float gamma,
                                            PBuffer convertedImage, long offset)
        {
            // A single buffer with a long offset. The image is processed where it is, with no
            // separate destination.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("enhanceRawConvertedImage",
                 new object[] { nbProc, wImage, hImage, rowStride, bps, rawColorScalingNoHL, gamma, convertedImage, offset});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int adjustImageLevels([MarshalAs(UnmanagedType.I4)] int nbProc,
                                            [MarshalAs(UnmanagedType.I4)] int wImage,
                                            [MarshalAs(UnmanagedType.I4)] int hImage,
                                            [MarshalAs(UnmanagedType.I4)] int spp,
                                            [MarshalAs(UnmanagedType.I4)] int isBGRIn,
                                            [MarshalAs(UnmanagedType.I4)] int isBGROut,
                                            [MarshalAs(UnmanagedType.I4)] int rowStride0In,
                                            [MarshalAs(UnmanagedType.I4)] int rowStride0Out,
                                            [MarshalAs(UnmanagedType.I4)] int bpsIn,
                                            [MarshalAs(UnmanagedType.I4)] int bpsOut,
                                            [MarshalAs(UnmanagedType.R4)] float preGamma,
                                            [MarshalAs(UnmanagedType.R4)] float blackPct,
                                            [MarshalAs(UnmanagedType.R4)] float whitePct,
                                            [MarshalAs(UnmanagedType.R4)] float gamma,
                                            [MarshalAs(UnmanagedType.R4)] float saturationPct,
                                            PBuffer inImage, 
                                            PBuffer outImage)
        {
            // Seventeen arguments with matching input/output pairs for isBGR, rowStride0 and bps.
            // inImage and outImage have no direction markers.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("adjustImageLevels",
                 new object[] { nbProc, wImage, hImage, spp, isBGRIn, isBGROut, rowStride0In, rowStride0Out, bpsIn, bpsOut, preGamma, blackPct, whitePct, gamma, saturationPct, inImage, outImage });     
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int apply_srgb_curve([MarshalAs(UnmanagedType.I4)] int nbProc, [MarshalAs(UnmanagedType.I4)] int convType,
                                            [MarshalAs(UnmanagedType.I4)] int wImage, [MarshalAs(UnmanagedType.I4)] int hImage,
                                            [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bps, 
                                            [MarshalAs(UnmanagedType.I4)] int rowStride, PBuffer image)
        {
            // Overload without offset, sent as "apply_srgb_curve".
            return (Int32)ProcessingServerHandler.Instance.ServerCall("apply_srgb_curve",
                 new object[] { nbProc, convType, wImage, hImage, spp, bps, rowStride, image });     
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int apply_srgb_curve([MarshalAs(UnmanagedType.I4)] int nbProc, [MarshalAs(UnmanagedType.I4)] int convType,
                                            [MarshalAs(UnmanagedType.I4)] int wImage, [MarshalAs(UnmanagedType.I4)] int hImage,
                                            [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bps,
                                            [MarshalAs(UnmanagedType.I4)] int rowStride, PBuffer image, long offset)
        {
            // Overload with offset, sent as "apply_srgb_curve__2". The long offset is the last
            // element of the array.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("apply_srgb_curve__2",
                 new object[] { nbProc, convType, wImage, hImage, spp, bps, rowStride, image, offset });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_blend([MarshalAs(UnmanagedType.I4)] int nbProc, [MarshalAs(UnmanagedType.LPStruct)] dim_param_struct dimParam, 
            [MarshalAs(UnmanagedType.I4)] int countImages, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 3)] float[] hdrParam, 
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] arrEvPerPhoto, [In] PBuffer localAdjustmentMap, 
            [In] PBuffer sourcePhotos, PBuffer destImage)
        {
            // hdrParam is described with SizeConst 3 as metadata. destImage is last and has no
            // direction marker.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_blend",
                 new object[] { nbProc, dimParam, countImages, hdrParam, arrEvPerPhoto, localAdjustmentMap, sourcePhotos, destImage });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int getIndexClosestEv([MarshalAs(UnmanagedType.I4)] int countImages, 
        [MarshalAs(UnmanagedType.R4)] float inputEV, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] arrEvPerPhoto)
        {
        	// inputEV is a float and arrEvPerPhoto holds the per-photo values. countImages gives
        	// how many entries to consider.
        	return (Int32)ProcessingServerHandler.Instance.ServerCall("getIndexClosestEv",
                 new object[] { countImages, inputEV, arrEvPerPhoto });
        }

        /******** trc_from_profile *******/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int trc_from_profile([In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] profileBuffer, [MarshalAs(UnmanagedType.I4)] int lenProfile, 
                                        [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.R4, SizeConst =1)] float[] fgamma)                                        
        {
        	// fgamma is a one-element array so the server can return a single float.
        	return (Int32)ProcessingServerHandler.Instance.ServerCall("trc_from_profile",
                 new object[] { profileBuffer, lenProfile, fgamma });
        }


        /******** tonemapper *******/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static Int64 pyram_len([MarshalAs(UnmanagedType.I4)] Int32 wImage, [MarshalAs(UnmanagedType.I4)] Int32 hImage)
        {
            // Unboxes as Int64, so the server must return a boxed long. A boxed int here would
            // make the cast throw InvalidCastException.
            return (Int64)ProcessingServerHandler.Instance.ServerCall("pyram_len",
                 new object[] { wImage, hImage });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static Int64 pyram_len2([MarshalAs(UnmanagedType.I4)] Int32 wImage, [MarshalAs(UnmanagedType.I4)] Int32 hImage)
        {
            // Same Int64 unboxing rule as pyram_len, with its own server name.
            return (Int64)ProcessingServerHandler.Instance.ServerCall("pyram_len2",
                 new object[] { wImage, hImage });
        }
        
        /******** Align *******/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int tr_align([MarshalAs(UnmanagedType.R4)] float maxShift, [MarshalAs(UnmanagedType.I4)] Int32 nbImages, 
                                   [MarshalAs(UnmanagedType.I4)] Int32 width, [MarshalAs(UnmanagedType.I4)] Int32 height, 
                                   [MarshalAs(UnmanagedType.I4)] Int32 spp, [MarshalAs(UnmanagedType.I4)] Int32 bps, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeConst = 8)] Int32[] dimRes, 
                                   PBuffer imagesBuffer, QuarevelCallbacks.ProgressCallback callback)
        {
            // dimRes is described with SizeConst 8. The callback is last.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("tr_align",
                 new object[] { maxShift, nbImages, width, height, spp, bps, dimRes, imagesBuffer, callback });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int rt_align([MarshalAs(UnmanagedType.I4)] int nbProc, [MarshalAs(UnmanagedType.I4)] Int32 shiftMaxX, [MarshalAs(UnmanagedType.I4)] Int32 shiftMaxY, [MarshalAs(UnmanagedType.I4)] Int32 perspectiveCorrection ,
                                    [MarshalAs(UnmanagedType.I4)] Int32 nbImages, [MarshalAs(UnmanagedType.I4)] Int32 width, [MarshalAs(UnmanagedType.I4)] Int32 height, 
                                   [MarshalAs(UnmanagedType.I4)] Int32 spp, [MarshalAs(UnmanagedType.I4)] Int32 bps, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeConst = 8)] Int32[] dimRes,
                                   PBuffer imagesBuffer, QuarevelCallbacks.ProgressCallback callback)
        {
            // Adds nbProc, per-axis shift limits and perspectiveCorrection before the shared
            // alignment parameters.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("rt_align",
                 new object[] { nbProc, shiftMaxX, shiftMaxY, perspectiveCorrection, nbImages, width, height, spp, bps, dimRes, imagesBuffer, callback });     
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int setPinToEdge([MarshalAs(UnmanagedType.I4)] Int32 pinToEdge)
        {
            // Only one boxed int is sent, so the result code is the single reply.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("setPinToEdge",
                 new object[] { pinToEdge });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int straightenImage([MarshalAs(UnmanagedType.I4)] int nbProc, [MarshalAs(UnmanagedType.R4)] Single straightenFactorV, [MarshalAs(UnmanagedType.R4)] Single straightenFactorH,
                                        [MarshalAs(UnmanagedType.R4)] Single rotateDeg, [MarshalAs(UnmanagedType.I4)] Int32 iMax, [MarshalAs(UnmanagedType.I4)] Int32 jMax,
                                        [MarshalAs(UnmanagedType.I4)]Int32 rowStride, [MarshalAs(UnmanagedType.I4)]Int32 spp, [MarshalAs(UnmanagedType.I4)]Int32 bps, 
                        [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeConst = 8)]Int32[] dimRes, 
                        PBuffer inImage, PBuffer outBuf)
        {
            // Four leading float values, then geometry, then dimRes, inImage and outBuf.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("straightenImage",
                 new object[] { nbProc, straightenFactorV, straightenFactorH, rotateDeg, iMax, jMax, rowStride, spp, bps, dimRes, inImage, outBuf });     
        }

        /******** Lens Correction *******/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int getMatchingLenses([FileName] String fileName, String model, String lensInfo, [MarshalAs(UnmanagedType.R4)] Single aperture,
                                            [MarshalAs(UnmanagedType.R4)] Single focalLength, [Out] PBuffer lensStrings, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeConst = (int)IDim.MAX_NB_LENS_MATCHES)] Int32[] lensStringLen)
        {
            // lensStringLen is described with SizeConst MAX_NB_LENS_MATCHES. The lens names come
            // back in lensStrings.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("getMatchingLenses",
                 new object[] { fileName, model, lensInfo, aperture, focalLength, lensStrings, lensStringLen });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int lensCorrectionWithLens([FileName] String fileName, String model, String lensInfo, [MarshalAs(UnmanagedType.R4)] Single aperture,
                                            [MarshalAs(UnmanagedType.R4)] Single focalLength, Int32 lensNum, 
                                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeConst = (int)LpdmDim.CNT_IMAGE_DIMENSIONS)] Int32[] dimensions,
                                            [MarshalAs(UnmanagedType.I4)] Int32 alignRowStride, [MarshalAs(UnmanagedType.I4)] Int32 spp, [MarshalAs(UnmanagedType.I4)] Int32 bps,
                                            [In] PBuffer imageIn, long offset, [Out] PBuffer imageOut)
        {
            // lensNum follows focalLength, and the image buffer with its long offset comes before
            // imageOut.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("lensCorrectionWithLens",
                 new object[] { fileName, model, lensInfo, aperture, focalLength, lensNum, dimensions, alignRowStride, spp, bps, imageIn, offset, imageOut });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ca_correct(int wImage, int hImage, int bpr, int bps, PBuffer workBuf, [In] PBuffer inImage, int debugMode, [Out] PBuffer outImage)
        {
            // debugMode is an int placed between inImage and outImage.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("ca_correct",
                 new object[] { wImage, hImage, bpr, bps, workBuf, inImage, debugMode, outImage });     
        }

        /******** Denoise *******/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int Denoise1([MarshalAs(UnmanagedType.I4)] int denoisingStrength, [MarshalAs(UnmanagedType.I4)] int wImage, [MarshalAs(UnmanagedType.I4)] int hImage, 
                                [MarshalAs(UnmanagedType.I4)] int rowStride, [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bps, [In] PBuffer inImage,
                                [Out] PBuffer outImage)
        {
            // denoisingStrength is an int first argument. Otherwise the shape is geometry followed
            // by two buffers.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("denoise1",
                 new object[] { denoisingStrength, wImage, hImage, rowStride, spp, bps, inImage, outImage });     
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int Denoise2(int wOrig,int hOrig, int sppIn, int rowStride, int bps, int baseUnitTile, int nbProc, 
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst= (Int32)ProcessingParam.NrParams.NR_PARAMS_NB )]Single[] nrParams, 
            PBuffer work, [In] PBuffer inImage, Int64 inImagesOffset, [Out] PBuffer outImage)
        {
            // This overload forwards inImagesOffset, which the other overload fixes at 0.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("denoise2",
                 new object[] { wOrig, hOrig, sppIn, rowStride, bps, baseUnitTile, nbProc, nrParams, 
                          work, inImage, inImagesOffset, outImage });
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int NR_def([Out] float[] nrParams)
        {
            // nrParams receives the values; its length is the caller's array length.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("nr_def",
                  new object[] { nrParams  });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int mem4denoise(int wOrig, int hOrig, int BaseUnitTile, int nbProc)
        {
            // Four ints and no buffers. The returned int is the only result.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("mem4denoise",
                 new object[] { wOrig, hOrig, BaseUnitTile, nbProc });     
        }

        /******** TM simple, TM Tonemap *******/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int applyGammaToHDR(int w, int h, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = (int)IDim.MAXLUM)]float[] expLUT,
                                    [MarshalAs(UnmanagedType.I4)] int alignmentBits, [In]PBuffer hdrImageIn, [Out]PBuffer ldrImageOut)
        {
            // alignmentBits is an int placed after expLUT.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("applyGammaToHDR",
                 new object[] { w, h, expLUT, alignmentBits, hdrImageIn, ldrImageOut });
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]    
        [CInterface]
        public static int post_adj(int nbProc, int iMax, int jMax, int spp0, int isBGR, int rowStride0, int bps,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U2, SizeConst = (Int32)IDim.MAXLUMd)]UInt16[] contrastLUT,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 4)]float[] satAdjLUT,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 8)]float[] sharpenParam,
            PBuffer hslImage, PBuffer pImage)
        {
            // contrastLUT is UInt16[], so boxing keeps it as a ushort array, while
            // get_contrast_lut fills an int array.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("post_adj",
                 new object[] {nbProc, iMax, jMax, spp0, isBGR, rowStride0, bps, contrastLUT, satAdjLUT, sharpenParam, hslImage, pImage});     

        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int get_hsl(int nbProc, int iMax, int jMax, int spp0, int isBGR, int rowStride0, int bps, [In] PBuffer pImage, [Out] PBuffer hslImage)
        {
            // hslImage is the output here and an input to post_adj, so these two calls pair in
            // that order.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("get_hsl",
                 new object[] { nbProc, iMax, jMax, spp0, isBGR, rowStride0, bps, pImage, hslImage });
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int get_contrast_lut([In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] contrastParam, 
                                              [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeConst = (int)IDim.MAXLUMd)]int[] contrastLut)
        {
            // contrastLut is an int array, with SizeConst MAXLUMd as metadata.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("get_contrast_lut",
                 new object[] { contrastParam, contrastLut });
        }

        /******** Preview ********/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int Extract_Preview(int docType, [MarshalAs(UnmanagedType.I4)] int inWidth, [MarshalAs(UnmanagedType.I4)] int inHeight, 
                                            [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int inRowStride, [MarshalAs(UnmanagedType.I4)] int outRowStride, 
                                            [MarshalAs(UnmanagedType.I4)] int outWidth, [MarshalAs(UnmanagedType.I4)] int outHeight,
                                            [In] PBuffer inImage, [Out] PBuffer outImage)
        {
            // docType is the first int, and the input and output sizes are both explicit.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("extract_qv",
                        new object[] {docType, inWidth, inHeight, spp, inRowStride, outRowStride, outWidth, outHeight, inImage, outImage});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ExtractBasePreview(int bps, int iMax, int jMax, int spp, int rowStride,
                                             int wPreview, int hPreview, int is16to8,
                                             [In] PBuffer inImage, long offsetIn, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeConst = (Int32)IDim.CNT_MEDIAN_VALUES)] Int32[] medianVal,
                                             [Out] PBuffer previewImage, long offsetOut)
        {
            // Two buffers with long offsets. medianVal is an int array sized by
            // IDim.CNT_MEDIAN_VALUES in the metadata.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("extract_basepreview",
                        new object[]{bps, iMax, jMax, spp, rowStride, wPreview, hPreview, is16to8, inImage, offsetIn, medianVal, previewImage, offsetOut});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_downsample([MarshalAs(UnmanagedType.I4)] int iMax, [MarshalAs(UnmanagedType.I4)] int jMax, [MarshalAs(UnmanagedType.I4)] int rowStride, 
                                        [MarshalAs(UnmanagedType.I4)] int outW, [MarshalAs(UnmanagedType.I4)] int outH, [MarshalAs(UnmanagedType.I4)] int rowOut, 
                                        [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int bpsImage,  
                                        [In] PBuffer pImage, long offset, [Out] PBuffer resImage, long resOffset)
        {
            // Twelve arguments with separate strides, rowStride and rowOut, for input and output.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_downsample",
                 new object[] { iMax, jMax, rowStride, outW, outH, rowOut, spp, bpsImage, pImage, offset, resImage, resOffset });   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int extract_crop([MarshalAs(UnmanagedType.I4)] int cntInput, [MarshalAs(UnmanagedType.I4)] int iMax, [MarshalAs(UnmanagedType.I4)] int jMax, [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int rowStride,
                                [MarshalAs(UnmanagedType.I4)] int bps, [MarshalAs(UnmanagedType.I4)] int loupeW, [MarshalAs(UnmanagedType.I4)] int loupeH,
                                [MarshalAs(UnmanagedType.I4)] int iPosit, [MarshalAs(UnmanagedType.I4)] int jPosit, [In]PBuffer sourceImage, [Out]PBuffer loupeImage)
        {
            // iPosit and jPosit give the crop position, and loupeW and loupeH its size.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("extract_crop",
                 new object[] { cntInput, iMax, jMax, spp, rowStride, bps, loupeW, loupeH, iPosit, jPosit, sourceImage, loupeImage });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int Read_Preview_RGBE([MarshalAs(UnmanagedType.I4)] Int32 iMax, [MarshalAs(UnmanagedType.I4)] Int32 jMax, 
                                            [MarshalAs(UnmanagedType.I4)] Int32 outW, [MarshalAs(UnmanagedType.I4)] Int32 outH, [FileName]string filename, [Out]PBuffer decomp)
        {
            // The filename is placed between the size values and the output buffer.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_io_read_preview_rgbe",
                 new object[] { iMax, jMax, outW, outH, filename, decomp });

        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int Extract_Zoom(int docType, [MarshalAs(UnmanagedType.I4)] int inWidth, [MarshalAs(UnmanagedType.I4)] int inHeight,
                                            [MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int inRowStride, [MarshalAs(UnmanagedType.I4)] int outRowStride,
                                            [MarshalAs(UnmanagedType.I4)] int outWidth, [MarshalAs(UnmanagedType.I4)] int outHeight,
                                            [MarshalAs(UnmanagedType.I4)] int outX, [MarshalAs(UnmanagedType.I4)] int outY,
                                            [In] PBuffer inImage, [Out] PBuffer outImage)
        {
            // Like Extract_Preview plus outX and outY after the output size. The server name is
            // "extract_zoom".
            return (Int32)ProcessingServerHandler.Instance.ServerCall("extract_zoom",
                        new object[]{docType, inWidth, inHeight, spp, inRowStride, outRowStride, outWidth, outHeight,
                            outX, outY, inImage, outImage});
        }

        /******** TM Optimizer ********/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int CropLdr([MarshalAs(UnmanagedType.I4)] Int32 bps, [MarshalAs(UnmanagedType.I4)] Int32 row, 
                        [MarshalAs(UnmanagedType.I4)] Int32 iMaxNew0, [MarshalAs(UnmanagedType.I4)] Int32 jMaxNew0, 
                        [MarshalAs(UnmanagedType.I4)] Int32 rowNew, [MarshalAs(UnmanagedType.I4)] Int32 spp, 
                        [MarshalAs(UnmanagedType.I4)] Int32 deplX0, [MarshalAs(UnmanagedType.I4)] Int32 deplY0, 
                        [In] PBuffer pImage,
                        [Out] PBuffer cImage)
        {
            // deplX0 and deplY0 are the offset values sent after spp.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("crop_ldr",
                 new object[] { bps, row, iMaxNew0, jMaxNew0, rowNew, spp, deplX0, deplY0, pImage, cImage });
        }        

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int CopyMemServer([In] PBuffer source, long srcOffset, long size, [Out] PBuffer dest, long dstOffset)
        {
            // Server-side counterpart of CopyMem with the same parameter order but a server call
            // name. The result comes from the server, not a fixed 1.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("copie_mem", 
                new object[]{source, srcOffset, size, dest, dstOffset});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int memmove([Out] PBuffer dest, Int64 dstOffset, [In] PBuffer  source, Int64 srcOffset, Int64 size)
        {
            // The destination comes first, so MoveMem above reorders its arguments to call this.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("memmove", 
                new object[]{dest, dstOffset, source, srcOffset, size});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int memBlocksEqual([In] PBuffer b1, [In] PBuffer  b2, Int64 bytes)
        {
            // Compares b1 and b2 over a byte count. The int result is the only answer.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("memBlocksEqual",
                new object[]{b1, b2, bytes});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]        
        [CInterface]
        public static int mergeBlocksWithOr([MarshalAs(UnmanagedType.I8)] int bytes, [In] byte[] srcMask, [MarshalAs(UnmanagedType.I8)] Int64 srcOffset, 
            [Out] PBuffer destMask, [MarshalAs(UnmanagedType.I8)] Int64 destOffset)
        {
            // srcMask is a managed byte array, while destMask is a buffer with its own long
            // offset.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("mergeBlocksWithOr",
                new object[]{bytes, srcMask, srcOffset, destMask, destOffset});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]        
        [CInterface]
        public static int mem4enhancer([MarshalAs(UnmanagedType.I4)] int docType, dim_param_struct dimParam,
            float[] tmParam, IntPtr[] lenInternal, IntPtr[] totalMemNeeded)
        {
            // lenInternal and totalMemNeeded are IntPtr arrays, so the server can report sizes
            // larger than an int through pointer-sized slots on 64-bit.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("mem4enhancer",
                new object[]{ docType, dimParam, tmParam, lenInternal, totalMemNeeded});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_tm_enhancer([MarshalAs(UnmanagedType.I4)] int docType, dim_param_struct dimParam,
                [FileName] optim_param_struct optimParam,
                float[] tmParam, [In] PBuffer localAdjustmentMap, long adjustmentMapOffset,
                float[] lumParam, float[] expLUT, float[] camCurve, QuarevelCallbacks.ProgressCallback callback,
                PBuffer pSource, long srcOffset, PBuffer tmWork, long workOffset)
        {
            // Fourteen arguments with two buffer/offset pairs, pSource with srcOffset and tmWork
            // with workOffset.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_tm_enhancer",
                 new object[] { docType, dimParam, optimParam, tmParam, localAdjustmentMap, adjustmentMapOffset, lumParam, expLUT, camCurve, callback,
                                 pSource, srcOffset, tmWork, workOffset});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int mem4contrast_optimizer(int nbProc, dim_param_struct dimParam, IntPtr[] lenMemToPreallocate)
        {
            // lenMemToPreallocate is an IntPtr array receiving a size that matches
            // lenPreallocatedMemory in pm_tm_optimizer.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("mem4contrast_optimizer",
                 new object[] { nbProc, dimParam, lenMemToPreallocate});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_tm_optimizer(dim_param_struct dimParam,
                    optim_param_struct optimParam, QuarevelCallbacks.ProgressCallback callback, 
                    float[] tmParam, [In] PBuffer localAdjustmentMap, long adjustmentMapOffset, int isAlreadyMapped, PBuffer tmWork,
                    long workBufferOffset, PBuffer inImage, long sourceBufferOffset, long lenPreallocatedMemory, PBuffer outImage, long resultOffset)
        {
            // isAlreadyMapped is an int flag between the map offset and the work buffer. Three
            // buffers have offsets, and lenPreallocatedMemory comes right before outImage.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_tm_optimizer",
                 new object[] { dimParam, optimParam, callback, tmParam, localAdjustmentMap, adjustmentMapOffset, isAlreadyMapped, tmWork, workBufferOffset, inImage,
                 sourceBufferOffset, lenPreallocatedMemory, outImage, resultOffset});
        }

        /************ Feature Mask ********/
        [MethodImpl(MethodImplOptions.NoInlining)]        
        [CInterface]
        public static int mem4fusion([MarshalAs(UnmanagedType.I4)] int fusionType, [MarshalAs(UnmanagedType.I4)] int CntImages,
            dim_param_struct dimParam, [MarshalAs(UnmanagedType.I4)] int bitDepthWeight, [MarshalAs(UnmanagedType.I4)] int bitDepthFusion, 
            IntPtr[] lenFusion)
        {
            // lenFusion is an IntPtr array receiving a memory size. bitDepthWeight and
            // bitDepthFusion are boxed int copies.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("mem4fusion",
                new object[]{ fusionType, CntImages, dimParam, bitDepthWeight, bitDepthFusion, lenFusion});
        }

        /******** TM balancer ********/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_tm_balancer(dim_param_struct dimParam, optim_param_struct optimParam,
                    int colorSpace,
                    float[] tmParam, PBuffer localAdjustmentMap, PBuffer memProcessingWork, PBuffer inImage, PBuffer outImage)
        {
            // No offsets. All four buffers are passed whole, after colorSpace and tmParam.
            return (int)ProcessingServerHandler.Instance.ServerCall("pm_tm_balancer",
                 new object[] { dimParam, optimParam, colorSpace, tmParam, localAdjustmentMap, memProcessingWork, inImage, outImage});

        }

        /******** TM Simple & Tonemap *******/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int TM2init([MarshalAs(UnmanagedType.I4)] int width, [MarshalAs(UnmanagedType.I4)] int height,
                [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] expLut,
                [In] PBuffer rgbe,
                [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = (int)PreviewData.CntValues)] float[] pixDim)
        {
            // The method name is TM2init while the server string is "logMinMaxMoy". pixDim is the
            // output array.
            return (int)ProcessingServerHandler.Instance.ServerCall("logMinMaxMoy",
                 new object[] { width, height, expLut, rgbe, pixDim});
        }

        /******** Simple ********/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ToneMapSimple(dim_param_struct dimParam, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] tmParam,
                [In] PBuffer localAdjustmentMap, long adjustmentMapOffset,
                [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)]float[] pixDim,
                [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)]float[] expLUT, [FileName]optim_param_struct optimParam,
                [In] PBuffer inImage, long sourceBufferOffset, [Out] PBuffer outImage, long resultOffset)
        {
            // Eleven arguments with two buffer/offset pairs. optimParam sits between expLUT and
            // inImage.
            return (int)ProcessingServerHandler.Instance.ServerCall("tm_simple",
                 new object[] {dimParam, tmParam, localAdjustmentMap, adjustmentMapOffset, pixDim, expLUT, optimParam, inImage, sourceBufferOffset, outImage, resultOffset});
        }

        /************ XMP Settings ***********/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ParseXmp([FileName] string filePath, int method, [Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] settingsBuffer)
        {            
            // method is an int passed between the path and settingsBuffer.
            return (int)ProcessingServerHandler.Instance.ServerCall("read_xmp",
                 new object[] { filePath, method, settingsBuffer});
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetSettingsFromXmp([MarshalAs(UnmanagedType.I4)] int settingsType, 
                                               [MarshalAs(UnmanagedType.I4)] int lenXmp, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]byte[] xmpData,
                                               [Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]byte[] lensInfo,
                                               [Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] valParam)
        {
            // lenXmp is passed beside xmpData. lensInfo and valParam are both output arrays.
            return (int)ProcessingServerHandler.Instance.ServerCall("get_settings_from_xmp",
                new object[] { settingsType, lenXmp, xmpData, lensInfo, valParam });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ExtractXmp([FileName] string nomfic, [MarshalAs(UnmanagedType.I4)] int xmpLen, [MarshalAs(UnmanagedType.I4)] int xmpOffset, 
                                        [Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]byte[] xmpBuf)
        {
            // xmpLen and xmpOffset locate the block, and xmpBuf must be at least xmpLen bytes.
            return (int)ProcessingServerHandler.Instance.ServerCall("extract_xmp",
                 new object[] { nomfic, xmpLen, xmpOffset, xmpBuf});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int WriteXmp([FileName] string filePath, int method, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] settingsBuffer)
        {            
            // Same shape as ParseXmp, with settingsBuffer marked In instead of Out.
            return (int)ProcessingServerHandler.Instance.ServerCall("write_xmp",
                 new object[] { filePath, method, settingsBuffer });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int EmbedXmp([MarshalAs(UnmanagedType.I4)] int embedType, [MarshalAs(UnmanagedType.I4)] int curMethod, 
                                   [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] valParam,
                                   [MarshalAs(UnmanagedType.I4)] int settingsType, 
                                   [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]byte[] lensInfo, byte[] xmpData)
        {
            // xmpData has no direction marker, so it may be read, written or both.
            return (int)ProcessingServerHandler.Instance.ServerCall("embed_xmp",                 
                 new object[] { embedType, curMethod, valParam, settingsType, lensInfo, xmpData});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pmsettings_occurences_in_xmp([MarshalAs(UnmanagedType.I4)] int lenXmp, byte[] xmpData)
        {
            // Sent with the length and data array. The count comes back as the return value.
            return (int)ProcessingServerHandler.Instance.ServerCall("pmsettings_occurences_in_xmp",
                 new object[] { lenXmp, xmpData});
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int InsertXmp([MarshalAs(UnmanagedType.I4)] int embedType, [MarshalAs(UnmanagedType.I4)] int curMethod, 
                                       [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] valParam,
                                       [MarshalAs(UnmanagedType.I4)] int existingXmpLen, [MarshalAs(UnmanagedType.I4)] int insertedLen, byte[] inOutXmpData)
        {
            // existingXmpLen and insertedLen describe inOutXmpData. Its name suggests it is both
            // read and written in place, so it must have room for both lengths combined.
            return (int)ProcessingServerHandler.Instance.ServerCall("insert_xmp",
                 new object[] { embedType, curMethod, valParam, existingXmpLen, insertedLen, inOutXmpData});
        }

        /************ Rotation ***********/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int RotateLdr(int angle,[MarshalAs(UnmanagedType.I4)] int bps,[MarshalAs(UnmanagedType.I4)] int width,[MarshalAs(UnmanagedType.I4)] int height,
                                                [MarshalAs(UnmanagedType.I4)] int inRowStride,[MarshalAs(UnmanagedType.I4)] int spp, [MarshalAs(UnmanagedType.I4)] int outRowStride,
                                                [In] PBuffer inImage, [Out] PBuffer outImage)
        {
            // angle is passed first without a MarshalAs attribute, unlike the other ints.
            return (int)ProcessingServerHandler.Instance.ServerCall("rot_ldr",
                 new object[] { angle, bps, width, height, inRowStride, spp, outRowStride,
                                                  inImage, outImage});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int RotateHdr(int angle, [MarshalAs(UnmanagedType.I4)]int width, [MarshalAs(UnmanagedType.I4)]int height,
                                                [In] PBuffer inImage, [Out] PBuffer outImage)
        {
            // The HDR rotate has no bps, spp or stride arguments.
            return (int)ProcessingServerHandler.Instance.ServerCall("rot_hdr",
                 new object[] { angle, width, height,
                                                  inImage, outImage});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_rotate([MarshalAs(UnmanagedType.I4)]int rotAngle, [MarshalAs(UnmanagedType.I4)]int wImage, [MarshalAs(UnmanagedType.I4)]int hImage,
                                                [MarshalAs(UnmanagedType.I4)]int spp, [MarshalAs(UnmanagedType.I4)]int bps,
                                                [In]PBuffer inImage, [MarshalAs(UnmanagedType.I8)]long inOffset, [Out] PBuffer outImage, [MarshalAs(UnmanagedType.I8)]long outOffset)
        {
            // Unlike the other rotate wrappers, this one has long offsets for both buffers.
            return (int)ProcessingServerHandler.Instance.ServerCall("pm_rotate",
                 new object[] {rotAngle, wImage, hImage, spp, bps, inImage, inOffset, outImage, outOffset});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int remap_ldr([MarshalAs(UnmanagedType.I4)]int interpMethod, [MarshalAs(UnmanagedType.I4)]int bps, [MarshalAs(UnmanagedType.I4)]int width, [MarshalAs(UnmanagedType.I4)]int height,
                                    [MarshalAs(UnmanagedType.I4)]int rowIn, [MarshalAs(UnmanagedType.I4)]int rowOut, [MarshalAs(UnmanagedType.I4)]int spp,
                                    [In] PBuffer sourceImage, [Out] PBuffer remappedImage)
        {
            // interpMethod comes first, and separate strides are given for input and output.
            return (int)ProcessingServerHandler.Instance.ServerCall("remap_ldr",
                 new object[] { interpMethod, bps, width, height, rowIn, rowOut, spp, sourceImage, remappedImage });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int remap_hdr([MarshalAs(UnmanagedType.I4)]int interpMethod, [MarshalAs(UnmanagedType.I4)]int width, [MarshalAs(UnmanagedType.I4)] int height,                                    
                                    [In] PBuffer sourceImage, [Out] PBuffer remappedImage)
        {
            // The HDR form sends only the method, size and two buffers.
            return (int)ProcessingServerHandler.Instance.ServerCall("remap_hdr",
                 new object[] { interpMethod, width, height, sourceImage, remappedImage });
        }

        /********* convert some images to Rgbe *********/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int Tiff2Exr([In] PBuffer inImage, int width, int height, int spp, 
                                   int isLinear, [Out] PBuffer rgbeOut)
        {
            // The method name says Exr while the server name is "tif2exrbuf".
            return (int)ProcessingServerHandler.Instance.ServerCall("tif2exrbuf",
                 new object[] { inImage, width, height, spp, isLinear, rgbeOut});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int RemoveWatermark(int width, int height, int rowStride, int spp, int bps, [FileName] String filePath, PBuffer inImage)
        {
            // Sends the image geometry, the path and a single buffer. The int result is the only
            // reported outcome.
            return (int)ProcessingServerHandler.Instance.ServerCall("pmrev",
                 new object[] { width, height, rowStride, spp, bps, filePath, inImage});
        }

        /******** Thumbnail *******/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ReadJpgThumbnail([In] PBuffer thumbCompData, [MarshalAs(UnmanagedType.I4)]int datalen, [MarshalAs(UnmanagedType.I4)]int queryType,
                                            [Out] int[] thumb_width, [Out] int[] thumb_height, [Out] int[] thumb_spp, int[] thumb_row, [Out] PBuffer thumbDecompData)
        {
            // The scalar outputs are one-element int arrays. thumb_row has no Out marker, unlike
            // its neighbors.
            return (int)ProcessingServerHandler.Instance.ServerCall("pmread_jpg_thumbnail",
                 new object[] {thumbCompData, datalen, queryType, thumb_width, thumb_height, thumb_spp, thumb_row, thumbDecompData});
        }

        /******** exp_lut *******/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int exp_lut([Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] expLut, int adj)
        {
            // expLut is filled, and adj is a boxed int copy.
            return (int)ProcessingServerHandler.Instance.ServerCall("exp_lut",
                 new object[] {expLut, adj});
        }

        /******** hdr_display *******/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetHdrMinMax([MarshalAs(UnmanagedType.I4)]int w, [MarshalAs(UnmanagedType.I4)]int h, [In] PBuffer image, long offset,
                                     [Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst =1)]float[] pixDim)
        {
            // offset is a long position into the image buffer.
            return (int)ProcessingServerHandler.Instance.ServerCall("hdrMinMax",
                 new object[] {w, h, image, offset, pixDim});
        }
                        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetHdrDisplay(int hdrWidth, int hdrHeight, int bps, int x, int y, int imageWidth, int imageHeight,
                                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 1)]float[] expLut,
                                            [In] PBuffer rgbeBuffer, [Out] PBuffer imageBuffer)
        {
            // expLut has SizeConst 1 in its metadata, but the array length here is set by the
            // caller.
            return (int)ProcessingServerHandler.Instance.ServerCall("hdr_display",
                 new object[] { hdrWidth, hdrHeight, bps, x, y, imageWidth, imageHeight, expLut, rgbeBuffer, imageBuffer});
        }

        /******** Post crop brightness slider *******/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int adjustBrightnessForCrop(int xCrop, int jCrop, int wCrop, int hCrop, int _iMax, int _jMax, int isBGR,
                    [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = (int)IDim.MAXLUM)]float[] lutE,
                    [In] PBuffer pImage, [Out] PBuffer outImage)
        {
            // lutE carries SizeConst MAXLUM. _iMax and _jMax come after the crop rectangle.
            return (int)ProcessingServerHandler.Instance.ServerCall("adjustBrightnessForCrop",
                 new object[] { xCrop, jCrop, wCrop, hCrop, _iMax, _jMax, isBGR, lutE, pImage, outImage});
        }
       
         /******** Ghosting Overlay *******/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int GetHdrPixelsValuesFor([MarshalAs(UnmanagedType.I4)] int iPix, [MarshalAs(UnmanagedType.I4)] int jPix,
                    long _iMax, long _jMax, float _logLumPerc02, float _logDR,
                    [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 1)]float[] outLumVal,
                    [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 1)]float[] outLumPerc,
                    [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 1)]float[] outR,
                    [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 1)]float[] outG,
                    [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 1)]float[] outB,
                    [In] PBuffer pImage)
        {
            // Five one-element float arrays return the per-pixel values. _iMax and _jMax are
            // longs.
            return (int)ProcessingServerHandler.Instance.ServerCall("GetHdrPixelsValuesFor",
                 new object[] { iPix, jPix, _iMax, _jMax, _logLumPerc02, _logDR, outLumVal, outLumPerc, outR, outG, outB, pImage});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int OldSetDefaultXmp([MarshalAs(UnmanagedType.I4)] int tmMethod, [MarshalAs(UnmanagedType.I4)] int docType,
            [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] tmParam)
        {
            // Sent as "tmparam_default" with tmMethod and docType, and tmParam is filled.
            return (int)ProcessingServerHandler.Instance.ServerCall("tmparam_default",
                 new object[] { tmMethod, docType, tmParam });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int SetDefaultXmp([MarshalAs(UnmanagedType.I4)] int tmMethod, 
            [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] tmParam)
        {
            // Sent as "def_param". Unlike OldSetDefaultXmp it takes no docType.
            return (int)ProcessingServerHandler.Instance.ServerCall("def_param",
                 new object[] { tmMethod, tmParam });
        }

        /*************************************/
        /*           cam_cruve               */
        /************************************/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int CamCurve([MarshalAs(UnmanagedType.I4)] Int32 linear, [MarshalAs(UnmanagedType.I4)] Int32 taille,
            [Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] curve)
        {
            // linear and taille are boxed ints, and curve is the output array.
            return (int)ProcessingServerHandler.Instance.ServerCall("camcurve",
                 new object[] { linear, taille, curve });

        }        

        /*************************************/
        /*      new conversion                */
        /*************************************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int Tiff2Rgbe([In] PBuffer inImage, int width, int height, int spp, int isLinear, 
                                    [FileName] string outFileName)
        {
            // Writes straight to outFileName instead of returning a buffer, unlike Tiff2Exr.
            return (int)ProcessingServerHandler.Instance.ServerCall("tif2hdr",
                 new object[] { inImage, width, height, spp, isLinear, outFileName});
        }

        /*************************************/
        /*                bgr2rgb             */
        /*************************************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int BgrToRgb([MarshalAs(UnmanagedType.I4)] int w, [MarshalAs(UnmanagedType.I4)] int h, 
            [MarshalAs(UnmanagedType.I4)] int rowStride, [MarshalAs(UnmanagedType.I4)] int spp, 
            [MarshalAs(UnmanagedType.I4)] int bps, PBuffer imageBuffer)
        {
            // One buffer and no destination, so the channel swap happens in imageBuffer itself.
            return (int)ProcessingServerHandler.Instance.ServerCall("bgr2rgb",
                 new object[] { w, h, rowStride, spp, bps, imageBuffer });
        }

        /***********************************/
        /*        crop and move image      */
        /**********************************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int CropAndMoveImage([In] PBuffer pImage,  [In] PBuffer pDestination, [MarshalAs(UnmanagedType.I4)] int  w, [MarshalAs(UnmanagedType.I4)] int  h, 
                                                [MarshalAs(UnmanagedType.I4)] int  wIn, [MarshalAs(UnmanagedType.I4)] int  hIn, 
                                                [MarshalAs(UnmanagedType.I8)] long offset, 
                                                [MarshalAs(UnmanagedType.I4)] int  imageIndex, [MarshalAs(UnmanagedType.I4)] int  bps, 
                                                [MarshalAs(UnmanagedType.I4)] int  bpsOut, [MarshalAs(UnmanagedType.I4)] int  spp, [MarshalAs(UnmanagedType.I4)] int  sppOut) 
                                                
        {
            // pDestination is marked In although it is the destination. offset is a long placed
            // between the sizes and imageIndex.
            return (int)ProcessingServerHandler.Instance.ServerCall("cropAndMoveImage",
                 new object[] { pImage, pDestination, w, h, wIn, hIn, offset, imageIndex, bps, bpsOut, spp, sppOut });
        }
        /************************/
        /*       write jpeg     */
        /***********************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int WriteJpeg([FileName]string fileName, [MarshalAs(UnmanagedType.I4)] int quality, 
            [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeConst = 4)]int[] infos, 
            [MarshalAs(UnmanagedType.I4)] int rowStride, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]byte[] profileBuf,
            [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)]int[] exifBuf, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)]int[] gpsBuf,
            [MarshalAs(UnmanagedType.I4)] int iptc_len, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]byte[] iptc_data,
            [MarshalAs(UnmanagedType.I4)] int tmMethod, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)]float[] tmParam,
            [In] PBuffer imageBuffer)
        {
            // Twelve arguments. iptc_len is passed separately from iptc_data, and tmParam goes
            // with tmMethod.
            return (int)ProcessingServerHandler.Instance.ServerCall("PMwritejpg",
                 new object[] { fileName, quality, infos, rowStride, profileBuf, exifBuf, gpsBuf, iptc_len, iptc_data, tmMethod, tmParam,
         imageBuffer});
        }
        
        /***********************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int Buf2Tif([In] PBuffer imageBuffer, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] dimInfos,
            [MarshalAs(UnmanagedType.I4)]int rowStride, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] profileBuf,
            [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] exifBuf, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] gpsBuf,
            [MarshalAs(UnmanagedType.I4)] int iptc_len, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] iptcBuf,
            [MarshalAs(UnmanagedType.I4)] int tmMethod, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)]float[] tmParam,
            [MarshalAs(UnmanagedType.I4)] int xmp_len, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] xmp_buf,
            String fileName)
        {

            // Thirteen arguments with the file name last, unlike WriteJpeg where it is first.
            return (int)ProcessingServerHandler.Instance.ServerCall("buf2tif",
                 new object[] { imageBuffer, dimInfos, rowStride, profileBuf, exifBuf, gpsBuf, iptc_len, iptcBuf, tmMethod, tmParam, xmp_len, xmp_buf, fileName });
        }
        /*********************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int WriteRgbe([FileName] String fileName, [MarshalAs(UnmanagedType.I4)] Int32 w, [MarshalAs(UnmanagedType.I4)] Int32 h,
            [In][MarshalAs(UnmanagedType.LPArray, SizeConst = (Int32)IDim.LEN_EXIFBUF, ArraySubType=UnmanagedType.I4)]int[] exifBuffer,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 21)] float[] rgbwCoords,
            [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeConst = 32)] byte[] profileName32,
            [In] PBuffer imageBuffer)
        {
            // Sent as "pm_io_rgbe_write". rgbwCoords has SizeConst 21 and profileName32 has
            // SizeConst 32 as metadata.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_io_rgbe_write",
                 new object[] { fileName, w, h, exifBuffer, rgbwCoords, profileName32, imageBuffer});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int WriteExr([FileName] String fileName, [MarshalAs(UnmanagedType.I4)] Int32 w, [MarshalAs(UnmanagedType.I4)] Int32 h,
            [MarshalAs(UnmanagedType.I4)] int compressionType, [In] PBuffer imageBuffer)
        {
            // compressionType is an int passed right before the buffer.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pmexr_save",
                 new object[] { fileName, w, h, compressionType, imageBuffer });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int WriteFloatingPointTiff([FileName] String fileName, [MarshalAs(UnmanagedType.I4)] Int32 w, [MarshalAs(UnmanagedType.I4)] Int32 h,
                    [MarshalAs(UnmanagedType.I4)] Int32 needNormalise, [In] PBuffer imageBuffer)
        {
            // needNormalise is an int flag.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("fp_save",
                new object[] { fileName, w, h, needNormalise, imageBuffer });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_write_float_dng([FileName] String fileName, [MarshalAs(UnmanagedType.I4)] Int32 w, [MarshalAs(UnmanagedType.I4)] Int32 h, [MarshalAs(UnmanagedType.I4)] Int32 spp, [MarshalAs(UnmanagedType.I4)] Int32 bps,
            [MarshalAs(UnmanagedType.I4)] Int32 rowStride, [MarshalAs(UnmanagedType.I4)] Int32 colorSpaceType, [In] PBuffer imageBuffer)
        {
            // The server name has a "_wrapper" suffix. This variant carries bps, which the int16
            // and int8 writers do not.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_write_float_dng_wrapper",
                 new object[] { fileName, w, h, spp, bps, rowStride, colorSpaceType, imageBuffer });
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_write_int16_dng([FileName] String fileName, [MarshalAs(UnmanagedType.I4)] Int32 w, [MarshalAs(UnmanagedType.I4)] Int32 h, [MarshalAs(UnmanagedType.I4)] Int32 spp,
            [MarshalAs(UnmanagedType.I4)] Int32 rowStride, [MarshalAs(UnmanagedType.I4)] Int32 colorSpaceType, [In] PBuffer imageBuffer)
        {
            // Without bps, since the sample type is implied by the int16 in the name.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_write_int16_dng_wrapper",
                 new object[] { fileName, w, h, spp, rowStride, colorSpaceType, imageBuffer });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_write_int8_dng([FileName] String fileName, [MarshalAs(UnmanagedType.I4)] Int32 w, [MarshalAs(UnmanagedType.I4)] Int32 h, [MarshalAs(UnmanagedType.I4)] Int32 spp,
            [MarshalAs(UnmanagedType.I4)] Int32 rowStride, [MarshalAs(UnmanagedType.I4)] Int32 colorSpaceType, [In] PBuffer imageBuffer)
        {
            // Same as the int16 writer except for the server string.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("pm_write_int8_dng_wrapper",
                 new object[] { fileName, w, h, spp, rowStride, colorSpaceType, imageBuffer });
        }

        /*************************/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int convert_to_rgbe([MarshalAs(UnmanagedType.I4)]Int32 bpsIn,
                    [MarshalAs(UnmanagedType.I4)]Int32 iMax, [MarshalAs(UnmanagedType.I4)]Int32 jMax, [MarshalAs(UnmanagedType.I4)]Int32 spp,
                    [MarshalAs(UnmanagedType.I4)]Int32 rowStride, [MarshalAs(UnmanagedType.I4)]Int32 isBgr, 
                    [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeConst = 256)] float[] courbe, 
                    [In] PBuffer pImage, long sourceImageOffset, [Out] PBuffer rgbe)
        {
            // courbe has SizeConst 256 as metadata. sourceImageOffset is a long.
            return (Int32)ProcessingServerHandler.Instance.ServerCall("convert_to_rgbe",
                 new object[] {bpsIn, iMax, jMax, spp, rowStride, isBgr, courbe, pImage, sourceImageOffset, rgbe});
            
        }        

        /*********** SMOOTH_Y16 ***********/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int SmoothImage(int w, int h, int spp, int rowIn, 
            [In] PBuffer srcImage, [Out] PBuffer destImage)
        {
            // Sent as "smooth_image" with no bps or nbProc.
            return (int)ProcessingServerHandler.Instance.ServerCall("smooth_image",
                new object[] { w, h, spp, rowIn, srcImage, destImage});
        }

        /*********** SMOOTH_COLOR ***********/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int SmoothImageColor(int nbProc, int w, int h, int rowStride, int spp, int bps,
            [In] PBuffer srcImage, [Out] PBuffer destImage)
        {
            // The color variant adds nbProc, rowStride and bps.
            return (int)ProcessingServerHandler.Instance.ServerCall("smooth_image_color",
                new object[] {nbProc, w, h, rowStride, spp, bps, srcImage, destImage});
        }        

        /*********** THRESH_GRAD_MASK ***********/

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ThresholdedGradientMask(int contrastThreshold, int w, int h,
            [In] PBuffer srcImage, [Out] PBuffer destImage)
        {
            // contrastThreshold is an int placed before the size values.
            return (int)ProcessingServerHandler.Instance.ServerCall("thresholded_gradient_mask",
                 new object[] { contrastThreshold, w, h, srcImage, destImage });
        }

        /* Quarevel Pro serial number (v4) */

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_check_v4(string key)
        {
            // The key string is sent unchanged as the single argument. The int result is returned
            // as is.
            return (int)ProcessingServerHandler.Instance.ServerCall("pm_check_v4",
                   new object[] { key });
        }

        /* Other serial numbers */

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int clef20(int validationType, string key)
        {
            // validationType is a boxed int placed before key.
            return (int)ProcessingServerHandler.Instance.ServerCall("clef20",
                 new object[] { validationType, key });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ser_pmp32(string key)
        {
            // A single key argument, sent under its own name string.
            return (int)ProcessingServerHandler.Instance.ServerCall("ser_pmp32",
                 new object[] { key });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pm_check_old(string user, string key)
        {
            // The method name is pm_check_old while the server string is "ser". user precedes key.
            return (int)ProcessingServerHandler.Instance.ServerCall("ser",
                 new object[] { user, key });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int ser_pml(string key)
        {
            // A single key argument.
            return (int)ProcessingServerHandler.Instance.ServerCall("ser_pml",
                 new object[] { key });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int gjcheck_psplugin(string inputKey, string userID, int lenUserID)
        {
            // lenUserID is passed separately from the userID string.
            return (int)ProcessingServerHandler.Instance.ServerCall("gjcheck_psplugin",
                 new object[] { inputKey, userID, lenUserID });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int bk()
        {
            // Sends an empty object array rather than null, so the server always receives an
            // array.
            return (int)ProcessingServerHandler.Instance.ServerCall("bk",
                 new object[0]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CInterface]
        public static int pmgj(int iMax, int jMax, int rowStride, int spp, int bps, [FileName]string chemin, PBuffer pImage)
        {
            // Sends the image geometry, the path named chemin and a single buffer.
            return (int)ProcessingServerHandler.Instance.ServerCall("pmgj",
                 new object[] { iMax, jMax, rowStride, spp, bps, chemin, pImage });
        }        

        /************************/

        public class Test
        {
            /// <summary>
            /// These kernels take raw float pointers, so callers need unsafe code with pinned
            /// arrays, and nbProc is passed through. Cdecl must match the native exports.
            /// </summary>
            [DllImport(QuarevelLib3Name, CallingConvention = CallingConvention.Cdecl)]
            public static unsafe extern int test_addmul(int dim0, float* vect0, float alpha, float* vect1, float* vectRes, int nbProc);

            /// <summary>
            /// Returns a float directly from native code, not an int status.
            /// </summary>
            [DllImport(QuarevelLib3Name, CallingConvention = CallingConvention.Cdecl)]
            public static unsafe extern float test_dot_product(int iMax, int jMax, float* vect1, float* vect2, int nbProc);

            /// <summary>
            /// Same calling convention. vectX and divGrad are raw pointers that must stay pinned
            /// for the call.
            /// </summary>
            [DllImport(QuarevelLib3Name, CallingConvention = CallingConvention.Cdecl)]
            public static unsafe extern int test_apply_matrix(int iMax, int jMax, float* vectX, float* divGrad, int nbProc);
        }

        /************************/

        public static bool useOpt = false;       
    }
}
