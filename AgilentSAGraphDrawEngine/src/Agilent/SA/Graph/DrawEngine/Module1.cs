/*
 * Static helpers for a native drawing engine. Most of them manage a reference-counted BSTR
 * wrapper: a _bstr_t holds one pointer to a shared Data_t that carries the BSTR, a lazily built
 * ANSI copy and a count. The bstrInit overloads create or share that block, bstrAssignShared and
 * bstrDestroy/bstrFree drop it, and bstrDataRelease frees it when the count reaches zero.
 * Allocation and COM failures go through checkHResult. The rest covers COLORREF conversion, a
 * mutex guard, predicates over raw TraceStruct fields and display-format codes, text-grid
 * geometry, and drawing callbacks passed on to the managed DrawEngineCtl found from the trace.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.SA.Graph.DrawEngine
{
    // Module1
    internal partial class Module1
    {
        /// <summary>
        /// Every out-of-memory path below passes this negative HRESULT to checkHResult, so it takes
        /// the same error route as a failed COM call.
        /// </summary>
        private const int OutOfMemoryHResult = -2147024882;

        /// <summary>
        /// HRESULTs with the sign bit set are failures. Zero and positive success codes, such as 1,
        /// return without any action.
        /// </summary>
        internal static void checkHResult(int hr)
        {
            if (hr < 0)
            {
                _com_issue_error(hr);
            }
        }

        /// <summary>
        /// Builds b as a copy of s by sharing s's Data_t rather than duplicating the string. Both
        /// wrappers then point at one block, and each must later release it once.
        /// </summary>
        internal unsafe static _bstr_t* bstrInit(_bstr_t* b, _bstr_t* s)
        {
            _bstr_t.Data_t* data = *(_bstr_t.Data_t**)s;
            *(_bstr_t.Data_t**)b = data;
            // An empty source leaves b empty and changes no count.
            if (data != null)
            {
                InterlockedIncrement(&data->RefCount);
            }

            return b;
        }
        
        /// <summary>
        /// Builds a new Data_t holding a SysAllocString copy of the UTF-16 string s. The count
        /// starts at 1, owned by b.
        /// </summary>
        internal unsafe static _bstr_t* bstrInit(_bstr_t* b, char* s)
        {
            _bstr_t.Data_t* _Data = (_bstr_t.Data_t*)bstrDataAlloc((uint)sizeof(_bstr_t.Data_t));
            // If checkHResult raises inside the try, this flag stays false and the finally block
            // deletes the half-built Data_t. The block never reaches b in that case.
            bool constructed = false;
            _bstr_t.Data_t* data_pointer;
            try
            {
                if (_Data != null)
                {
                    _Data->m_str = null;
                    _Data->RefCount = 1;
                    // A null s is allowed: it yields a null BSTR, and the result is an allocated
                    // but empty string.
                    _Data->bstr = SysAllocString(s);
                    // A null result counts as out of memory only when there was something to copy.
                    if (_Data->bstr == null && s != null)
                    {
                       Module1.checkHResult(OutOfMemoryHResult);
                    }

                    data_pointer = _Data;
                }
                else
                {
                    data_pointer = null;
                }
                // The flag is set only after every step that can raise has finished. From here on,
                // ownership of the block passes to b.
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete(_Data);
                }
            }

            *(_bstr_t.Data_t**)b = data_pointer;
            // b is written first, so after a failed Data_t allocation it holds null before the
            // error is reported.
            if (data_pointer == null)
            {
                Module1.checkHResult(OutOfMemoryHResult);
            }
            return b;
        }

        /// <summary>
        /// Drops b's reference and clears the slot, so destroying the same wrapper twice releases
        /// only once.
        /// </summary>
        internal unsafe static void bstrDestroy(_bstr_t* b)
        {
            _bstr_t.Data_t* num = *(_bstr_t.Data_t**)b;
            if (num != null)
            {
                bstrDataRelease(num);
                *(_bstr_t.Data_t**)b = null;
            }
            return;
        }
        
        /// <summary>
        /// Makes b share s's data, releasing whatever b held before. Returns b so calls can chain.
        /// </summary>
        internal unsafe static _bstr_t* bstrAssignShared(_bstr_t* b, _bstr_t* s)
        {
            // This compares the wrapper addresses. Without the check, assigning a wrapper to
            // itself would release and null the shared pointer before it was read back, which
            // could free the data.
            if (b != s)
            {
                _bstr_t.Data_t* num = *(_bstr_t.Data_t**)b;
                if (num != null)
                {
                    bstrDataRelease(num);
                    *(_bstr_t.Data_t**)b = null;
                }
                // When b and s are distinct wrappers on the same Data_t, the release above leaves
                // the count at 1 or more, so the block is still alive when it is read back here.
                _bstr_t.Data_t* num2 = *(_bstr_t.Data_t**)s;
                *(_bstr_t.Data_t**)b = num2;
                if (num2 != null)
                {
                    InterlockedIncrement(&num2->RefCount);
                }
            }
            return b;
        }

        /// <summary>
        /// Returns the ANSI form, converting on first use and caching it in m_str. Every wrapper
        /// sharing the Data_t sees the same cached pointer, which lives until the block is freed.
        /// </summary>
        internal unsafe static sbyte* bstrAnsiString(_bstr_t* b)
        {
            _bstr_t.Data_t* pointer_Data;
            pointer_Data = *(_bstr_t.Data_t**)b;
            if (pointer_Data == null)
            {
                return null;
            }
            if (pointer_Data->m_str == null)
            {
                pointer_Data->m_str = ansiFromBstr(pointer_Data->bstr);
            }
            return pointer_Data->m_str;
        }

        /// <summary>
        /// Equal when both wrappers share one Data_t (including both empty) or bstrDataCompare
        /// finds the texts equal. One empty and one non-empty wrapper always compare unequal.
        /// </summary>
        internal unsafe static bool bstrEquals(_bstr_t* b, _bstr_t* str)
        {
            _bstr_t.Data_t* num;
            _bstr_t.Data_t* num2;
            num = *(_bstr_t.Data_t**)b;
            num2 = *(_bstr_t.Data_t**)str;
            int returnval = 0;
            // Sharing one block, or both being null, means equal without reading any characters.
            if (num == num2)
            {
                returnval = 1;
            }
            else if (num != null && num2 != null)
            {
                if (Module1.bstrDataCompare(num, num2) == 0)
                {
                    returnval = 1;
                }
            }
            return returnval > 0;
        }
        
        /// <summary>
        /// Returns a slot the caller can write a BSTR into. An empty wrapper first gets a fresh
        /// Data_t with a null BSTR, so the slot belongs to a counted block b owns.
        /// </summary>
        internal unsafe static char** bstrGetAddress(_bstr_t* b)
        {
            if (*(_bstr_t.Data_t**)b == null)
            {
                _bstr_t.Data_t* pointer_Data;
                pointer_Data = (_bstr_t.Data_t*)bstrDataAlloc((uint)sizeof(_bstr_t.Data_t));
                bool constructed = false;
                _bstr_t.Data_t* data_pointer;
                try
                {
                    if (pointer_Data != null)
                    {
                        pointer_Data->m_str = null;
                        pointer_Data->RefCount = 1;
                        // The slot starts null so that a later release calls SysFreeString only on
                        // a string the caller actually stored.
                        pointer_Data->bstr = null;

                        data_pointer = pointer_Data;
                    }
                    else
                    {
                        data_pointer = null;
                    }
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        delete(pointer_Data);
                    }
                }
                *(_bstr_t.Data_t**)b = data_pointer;
                if (data_pointer == null)
                {
                    Module1.checkHResult(OutOfMemoryHResult);
                }
            }
            // Reading b as char*** yields the Data_t pointer viewed as char**, the address of its
            // first field. bstrDataAddress performs the same cast, so this relies on bstr being
            // the first member of Data_t.
            return *(char***)b;
        }

        /// <summary>
        /// Adds a reference without creating a second wrapper, so some other owner must perform the
        /// matching release.
        /// </summary>
        internal unsafe static void bstrAddRef(_bstr_t* b)
        {
            _bstr_t.Data_t* num = *(_bstr_t.Data_t**)b;
            if (num != null)
            {
                InterlockedIncrement(&num->RefCount);
            }
            return;
        }

        /// <summary>
        /// Same as bstrDestroy: release, then null the slot so the wrapper reads as empty
        /// afterwards.
        /// </summary>
        internal unsafe static void bstrFree(_bstr_t* b)
        {
            _bstr_t.Data_t* num = *(_bstr_t.Data_t**)b;
            if (num != null)
            {
                bstrDataRelease(num);
                *(_bstr_t.Data_t**)b = null;
            }
            return;
        }
        
        /// <summary>
        /// Three-way ordering with empty wrappers first. For example, null against "a" gives -1,
        /// "a" against null gives 1, and two wrappers on the same block give 0 without a string
        /// compare.
        /// </summary>
        internal unsafe static int bstrCompare(_bstr_t* b, _bstr_t* str)
        {
            _bstr_t.Data_t* num;
            _bstr_t.Data_t* num2;
            num = *(_bstr_t.Data_t**)b;
            num2 = *(_bstr_t.Data_t**)str;

            if (num == num2)
            {
                return 0;
            }
            // Reaching here means the pointers differ, so at most one of them is null.
            if (num == null)
            {
                return -1;
            }
            if (num2 == null)
            {
                return 1;
            }
            return Module1.bstrDataCompare(num, num2);
        }
        
        /// <summary>
        /// Initializes a caller-allocated Data_t in place with a copy of s and a count of 1. This
        /// is the same work as bstrInit(char*) without the allocation.
        /// </summary>
        internal unsafe static _bstr_t.Data_t* bstrDataInit(_bstr_t.Data_t* b, char* s)
        {
            b->m_str = null;
            b->RefCount = 1;
            b->bstr = SysAllocString(s);

            // As in bstrInit, a null s gives an empty block rather than an error.
            if (b->bstr == null && s != null)
            {
                Module1.checkHResult(OutOfMemoryHResult);
            }

            return b;
        }

        /// <summary>
        /// With fCopy the block gets its own duplicate of bstr. Without it, the block takes bstr
        /// itself, and SysFreeString frees it when the count reaches zero, so the caller gives up
        /// ownership.
        /// </summary>
        internal unsafe static  _bstr_t.Data_t* bstrDataInit(_bstr_t.Data_t* b, char* bstr, bool fCopy)
        {
            b->m_str = null;
            b->RefCount = 1;
            // The copy goes by byte length, so a BSTR with embedded nulls or an odd byte count
            // keeps its exact contents.
            if (fCopy && bstr != null)
            {
                char* srcAddr = SysAllocStringByteLen((sbyte*)bstr, SysStringByteLen(bstr));
                b->bstr = srcAddr;

                if (b->bstr == null)
                {
                    Module1.checkHResult(OutOfMemoryHResult);
                }
            }
            else
            {
                // This branch also covers a null bstr with fCopy set, which gives an empty block
                // without allocating.
                b->bstr = bstr;
            }

            return b;
        }

        /// <summary>
        /// Returns the count read just after the atomic increment. For example, a block at 1
        /// returns 2.
        /// </summary>
        internal unsafe static uint bstrDataAddRef(_bstr_t.Data_t* b)
        {
            int* data = &b->RefCount;
            InterlockedIncrement(data);
            return (uint)*data;
        }

        /// <summary>
        /// Decrements atomically and, when the count reaches 0, frees the BSTR, the cached ANSI
        /// copy and the block itself. Once it returns 0, every pointer to b is dangling.
        /// </summary>
        internal unsafe static uint bstrDataRelease(_bstr_t.Data_t* b)
        {
            uint result;
            uint val = (uint)InterlockedDecrement(&b->RefCount);
            // Both string fields are checked separately because either may be null: an empty BSTR,
            // or an ANSI form never requested.
            if (val == 0 && b != null)
            {
                if (b->bstr != null)
                {
                    SysFreeString(b->bstr);
                }
                if (b->m_str != null)
                {
                    delete(b->m_str);
                }
                delete(b);
            }
            result = val;
            return result;
        }

        /// <summary>
        /// Always frees the two strings. Bit 0 of c decides whether the Data_t memory itself is
        /// freed, so c = 1 deletes everything and c = 0 only empties the block.
        /// </summary>
        internal unsafe static void* bstrDataDelete(_bstr_t.Data_t* b, uint c)
        {
            if (b->bstr != null)
            {
                SysFreeString(b->bstr);
            }
            if (b->m_str != null)
            {
                delete(b->m_str);
            }
            // Only bit 0 matters. For example, c = 3 also deletes the block.
            if ((c & 1u) != 0)
            {
                delete(b);
            }
            return b;
        }

        /// <summary>
        /// The cast works because bstr sits at the start of Data_t; bstrGetAddress performs the
        /// same cast.
        /// </summary>
        internal unsafe static char** bstrDataAddress(_bstr_t.Data_t* b)
        {
            return (char**)b;
        }

        internal unsafe static sbyte* bstrDataAnsiString(_bstr_t.Data_t* b)
        {
            if (b->m_str == null)
            {
                b->m_str = ansiFromBstr(b->bstr);
            }
            return b->m_str;
        }
        
        /// <summary>
        /// Ordinal UTF-16 comparison. It walks the shorter length code unit by code unit, and the
        /// first difference returns the raw difference of the two units. For example, "b" against
        /// "a" gives 1 and "a" against "c" gives -2.
        /// </summary>
        internal unsafe static int bstrDataCompare(_bstr_t.Data_t* b, _bstr_t.Data_t* str)
        {
            uint num5;
            char* ptr;
            char* ptr2;
            uint num;
            uint num2;
            int returnval;
            // Null BSTRs sort first, and two null BSTRs are equal.
            if (b->bstr == null)
            {
                int num6 = -1;
                if (str->bstr == null)
                {
                    // ~(-1) is 0, so both null gives 0 and only b null gives -1.
                    num6 = ~num6;
                }
                return num6;
            }
            if (str->bstr == null)
            {
                return 1;
            }
            // Lengths come from SysStringLen, so embedded null characters are compared too and do
            // not end the string.
            num = SysStringLen(b->bstr);
            num2 = SysStringLen(str->bstr);
            num5 = num;
            if (num > num2)
            {
                num5 = num2;
            }
            ptr = b->bstr;
            ptr2 = str->bstr;
            // num5 is the shorter length. For "ab" against "abc" the loop checks two units and
            // falls through to the length test.
            while (num5 > 0u)
            {
                num5 -= 1u;
                ushort num7 = *(ushort*)ptr;
                ushort num8 = *(ushort*)ptr2;
                ptr2++;
                ptr++;
                if (num7 != num8)
                {
                    return num7 - num8;
                }
            }
            // With equal prefixes the shorter string sorts first. For the example above, 2 < 3
            // gives -1; equal lengths give 0 and a longer b gives 1.
            if (num < num2)
            {
                returnval = -1;
            }
            else
            {
                int returnval_tmp = 0;
                if (num != num2)
                {
                    returnval_tmp = 1;
                }
                returnval = returnval_tmp;
            }
            return returnval;
        }
        
        /// <summary>
        /// Every Data_t in this file is allocated here and freed with delete, so the two must stay
        /// paired.
        /// </summary>
        internal unsafe static void* bstrDataAlloc(uint sz)
        {
            return @new(sz);
        }

        /// <summary>
        /// Frees the strings but not the block, and leaves the count unchanged. The fields are not
        /// reset, so this block must not be released or destroyed again afterwards.
        /// </summary>
        internal unsafe static void bstrDataDestroy(_bstr_t.Data_t* b)
        {
            if (b->bstr != null)
            {
                SysFreeString(b->bstr);
            }
            if (b->m_str != null)
            {
                delete(b->m_str);
            }
        }

        /// <summary>
        /// Does the same work as bstrDataDestroy, with the same rule that the block must not be
        /// freed again afterwards.
        /// </summary>
        internal unsafe static void bstrDataFree(_bstr_t.Data_t* b)
        {
            if (b->bstr != null)
            {
                SysFreeString(b->bstr);
            }
            if (b->m_str != null)
            {
                delete(b->m_str);
            }
            return;
        }

        /// <summary>
        /// VariantCopy clears its destination before copying, so b must first hold a valid empty
        /// VARIANT. Without VariantInit, leftover bytes in b could be treated as a value to free.
        /// </summary>
        internal unsafe static  _variant_t* variantInitCopy(_variant_t* b, _variant_t* varSrc)
        {
            // VariantInit resets b to VT_EMPTY, so a failed copy still leaves b in a valid state.
            VariantInit((tagVARIANT*)b);
            int num = VariantCopy((tagVARIANT*)b, (tagVARIANT*)varSrc);
            if (num < 0)
            {
                Module1.checkHResult(num);
            }
            return b;
        }

        /// <summary>
        /// Packs the bytes as 0x00BBGGRR, with red lowest. For example, r = 255, g = 0, b = 0 gives
        /// 0x000000FF.
        /// </summary>
        internal static uint rgbToColorRef(byte r, byte g, byte b)
        {
            return (uint)((b << 8 | g) << 8 | r);
        }

        /// <summary>
        /// Alpha is ignored, so semi-transparent and opaque colors with the same RGB map to the
        /// same value.
        /// </summary>
        internal static uint colorToColorRef(Color color)
        {
            return (uint)((color.B << 8 | color.G) << 8 | color.R);
        }

        /// <summary>
        /// The wait is infinite, so this call blocks until the mutex is acquired; a null handle
        /// takes no lock. The handle is stored first so that simpleLockDispose or simpleLockRelease can release it.
        /// </summary>
        internal unsafe static  CSimpleLock* simpleLockAcquire(CSimpleLock* b, void* hMutex)
        {
            *(void**)b = hMutex;

            // A null handle leaves the slot null, so the later dispose or release also skips
            // ReleaseMutex.
            if (hMutex != null)
            {
                WaitForSingleObject(hMutex, 0xffffffffu);
            }
            return b;
        }

        /// <summary>
        /// Releases the mutex at most once per acquire, because the slot is nulled afterwards and a
        /// second call finds nothing to release.
        /// </summary>
        internal unsafe static void simpleLockDispose(CSimpleLock* b)
        {
            void* num = *(void**)b;
            if (num != null)
            {
                ReleaseMutex(num);
            }
            *(void**)b = null;
        }

        /// <summary>
        /// Does the same work as simpleLockDispose.
        /// </summary>
        internal unsafe static void simpleLockRelease(CSimpleLock* b)
        {
            void* num = *(void**)b;
            if (num != null)
            {
                ReleaseMutex(num);
            }
            *(void**)b = null;
        }
        
        /// <summary>
        /// True when the int at offset 912 equals the one at 920 and the int at 916 equals the one
        /// at 924. Any difference in either pair gives false.
        /// </summary>
        internal unsafe static bool isBoxEmpty(TraceStruct* trc)
        {
            int returnval;
            byte* raw = (byte*)trc;
            // The fields are read at raw byte offsets into TraceStruct, so this depends on the
            // struct's exact memory layout.
            if (*(int*)(raw + 912) == *(int*)(raw + 920) && *(int*)(raw + 916) == *(int*)(raw + 924))
            {
                returnval = 1;
            }
            else
            {
                returnval = 0;
            }
            return returnval > 0;
        }

        /// <summary>
        /// This is the inverse of colorToColorRef: 0x00563412 becomes R=0x12, G=0x34, B=0x56. Any high byte is
        /// dropped and alpha is left at 255.
        /// </summary>
        internal static Color colorRefToColor(uint lColor)
        {
            return Color.FromArgb((int)(lColor & 255u), (int)(lColor >> 8 & 255u), (int)(lColor >> 16 & 255u));
        }

        internal unsafe static _bstr_t* bstrInit(_bstr_t* b, char* bstr, bool fCopy)
        {
            _bstr_t.Data_t* _Data = (_bstr_t.Data_t*)bstrDataAlloc((uint)sizeof(_bstr_t.Data_t));
            bool constructed = false;
            _bstr_t.Data_t* data_pointer;
            try
            {
                if (_Data != null)
                {
                    _Data->m_str = null;
                    _Data->RefCount = 1;
                    if (fCopy && bstr != null)
                    {
                        char* pointer_char = SysAllocStringByteLen((sbyte*)bstr, SysStringByteLen(bstr));
                        _Data->bstr = pointer_char;
                        if (_Data->bstr == null)
                        {
                            Module1.checkHResult(OutOfMemoryHResult);
                        }
                    }
                    else
                    {
                        _Data->bstr = bstr;
                    }
                    data_pointer = _Data;
                }
                else
                {
                    data_pointer = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete(_Data);
                }
            }

            *(_bstr_t.Data_t**)b = data_pointer;
            if (data_pointer == null)
            {
                Module1.checkHResult(OutOfMemoryHResult);
            }
            return b;
        }

        internal unsafe static uint bstrDataRefCount(_bstr_t.Data_t* b)
        {
            return (uint)b->RefCount;
        }

        /// <summary>
        /// Maps the float at offset 184 to a step count: values at or below 0 give 0, values
        /// strictly between 0 and 1 give 1, and larger values go to double2Short. For example, -2
        /// gives 0 and 0.5 gives 1.
        /// </summary>
        internal unsafe static short hardXincrementSteps(TraceStruct* trc)
        {
            if (*(float*)((byte*)trc + 184) <= 0)
            {
                return 0;
            }
            // A NaN fails both comparisons and reaches double2Short.
            if (*(float*)((byte*)trc + 184) < 1)
            {
                return 1;
            }
            return Module1.double2Short(*(float*)((byte*)trc + 184));
        }

        /// <summary>
        /// This reads trc without a null check, unlike isSymbolFocusActive.
        /// </summary>
        internal unsafe static bool hasSymbolView(TraceStruct* trc)
        {
            bool returnval;

            // This is true only when the short at 824 is at least 1 and the float at 184 maps to a
            // count of at least 1, using the same rule as hardXincrementSteps.
            if (*(short*)((byte*)trc + 824) >= 1 && !(*(float*)((byte*)trc + 184) <= 0) && (*(float*)((byte*)trc + 184) < 1 || Module1.double2Short(*(float*)((byte*)trc + 184)) >= 1))
            {
                returnval = true;
                return returnval;
            }
            returnval = false;
            return returnval;
        }

        /// <summary>
        /// Has the same 12, 13 and 14 set as isEyeOrTrellisCord and isEyeCordType, and the same
        /// three codes that isEyeDiagramView tests on displayFormat.
        /// </summary>
        internal static bool isEyeDiagramCord(int cord)
        {
            int returnval;
            if (cord == 12 || cord == 13 || cord == 14)
            {
                returnval = 1;
                return returnval > 0;
            }
            returnval = 0;
            return returnval > 0;
        }

        /// <summary>
        /// Tests the markerIndminus1000 field of the data trace chosen by iData; only a strictly
        /// positive value counts. The other predicates pass -1 for iData.
        /// </summary>
        internal unsafe static bool traceHasProcInx(TraceStruct* trc, int iData)
        {
            return (Module1.DataTraceAt(trc, iData)->markerIndminus1000 > 0);
        }

        /// <summary>
        /// Like hasSymbolView, this reads trc without a null check.
        /// </summary>
        internal unsafe static bool isEyeDiagramView(TraceStruct* trc)
        {
            int num;
            int returnval;
            // This adds two conditions to hasSymbolView: the active data trace's markerIndminus1000 must not
            // be above 0, and the display format must be 12, 13 or 14.
            if (*(short*)((byte*)trc + 824) >= 1 && !(*(float*)((byte*)trc + 184) <= 0) && (*(float*)((byte*)trc + 184) < 1 || Module1.double2Short(*(float*)((byte*)trc + 184)) >= 1) && !Module1.traceHasProcInx(trc, -1) && ((num = trc->displayFormat) == 12 || num == 13 || num == 14))
            {
                returnval = 1;
            }
            else
            {
                returnval = 0;
            }
            return returnval > 0;
        }

        /// <summary>
        /// A null trc gives false before any field is read.
        /// </summary>
        internal unsafe static bool isSymbolFocusActive(TraceStruct* trc)
        {
            int returnval;
            returnval = 0;
            // The nested test mirrors hasSymbolView: values of at least 1 must also convert to a
            // short of at least 1, while fractions between 0 and 1 pass directly.
            if (trc != null)
            {
                int returnval_tmp = 0;
                if (*(short*)((byte*)trc + 824) >= 1 && !(*(float*)((byte*)trc + 184) <= 0))
                {
                    if (*(float*)((byte*)trc + 184) >= 1)
                    {
                        short num2 = Module1.double2Short(*(float*)((byte*)trc + 184));
                        if (num2 >= 1)
                        {
                            returnval_tmp = 1;
                        }
                    }
                    else
                    {
                        returnval_tmp = 1;
                    }
                }
                // Byte 908 must be nonzero, and the isEyeDiagramView case is excluded, so isEyeDiagramView and isSymbolFocusActive are never
                // both true.
                if (returnval_tmp > 0 && !Module1.isEyeDiagramView(trc) && *((byte*)trc + 908) != 0)
                {
                    returnval = 1;
                }
            }

            return returnval > 0;
        }

        /// <summary>
        /// Clamps the short at offset 824 to at least 1. For example, 0 or -3 give 1 and 4 gives 4,
        /// so callers can always use the result as a step.
        /// </summary>
        internal unsafe static int symbolViewStep(TraceStruct* trc)
        {
            int result;
            short val = *(short*)((byte*)trc + 824);
            if (val < 1)
            {
                result = 1;
            }
            else
            {
                result = val;
            }
            return result;
        }

        /// <summary>
        /// When isSymbolFocusActive is true, the short at 824 has already passed the at-least-1
        /// check, so the value is returned as stored.
        /// </summary>
        internal unsafe static int activeSymbolViewStep(TraceStruct* trc)
        {
            // When isSymbolFocusActive fails this falls back to 1 without reading the count.
            if (!Module1.isSymbolFocusActive(trc))
            {
                return 1;
            }
            short num = *(short*)((byte*)trc + 824);
            int returnval;
            if (num < 1)
            {
                returnval = 1;
            }
            else
            {
                returnval = num;
            }
            return returnval;
        }

        /// <summary>
        /// Builds a new Data_t from an ANSI string converted by bstrFromAnsi. It uses the same
        /// construction guard and out-of-memory report as the other bstrInit overloads.
        /// </summary>
        internal unsafe static _bstr_t* bstrInit(_bstr_t* b, sbyte* s)
        {
            _bstr_t.Data_t* _Data = (_bstr_t.Data_t*)Module1.bstrDataAlloc((uint)sizeof(_bstr_t.Data_t));
            bool constructed = false;
            _bstr_t.Data_t* data_pointer;
            try
            {
                if (_Data != null)
                {
                    _Data->m_str = null;
                    _Data->RefCount = 1;
                    // m_str stays null even though the source was ANSI; bstrAnsiString converts
                    // back from bstr on first request.
                    _Data->bstr = Module1.bstrFromAnsi(s);

                    data_pointer = _Data;
                }
                else
                {
                    data_pointer = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete(_Data);
                }
            }

            *(_bstr_t.Data_t**)b = data_pointer;
            if (data_pointer == null)
            {
                Module1.checkHResult(OutOfMemoryHResult);
            }
            return b;
        }

        /// <summary>
        /// Initializes a caller-allocated block in place from an ANSI string, with a count of 1.
        /// </summary>
        internal unsafe static _bstr_t.Data_t* bstrDataInit(_bstr_t.Data_t* b, sbyte* s)
        {
            b->m_str = null;
            b->RefCount = 1;
            b->bstr = Module1.bstrFromAnsi(s);

            return b;
        }

        /// <summary>
        /// Has the same 8 to 11 set as isComplexPlaneCord, and the codes excluded by
        /// isWaveformTraceView.
        /// </summary>
        internal static bool isVectorCord(int cord)
        {
            int returnval;
            if (cord == 8 || cord == 9 || cord == 10 || cord == 11)
            {
                returnval = 1;

                return returnval > 0;
            }
            returnval = 0;
            return returnval > 0;
        }

        /// <summary>
        /// Has the same 2, 3, 4, 5 and 16 set as isMagOrDbCord, and the list that
        /// isWaveformTraceView allows for a partial trace.
        /// </summary>
        internal static bool isAmplitudeCord(int cord)
        {
            int returnval;
            if (cord == 2 || cord == 3 || cord == 4 || cord == 5 || cord == 16)
            {
                returnval = 1;
                return returnval > 0;
            }
            returnval = 0;
            return returnval > 0;

        }

        /// <summary>
        /// Does the same test as isEyeDiagramCord.
        /// </summary>
        internal static bool isEyeOrTrellisCord(int cord)
        {
            int returnval;
            if (cord == 12 || cord == 13 || cord == 14)
            {
                returnval = 1;
                return returnval > 0;
            }
            returnval = 0;
            return returnval > 0;
        }

        /// <summary>
        /// True only when markerIndminus1000 lies strictly between 0 and the trace's point count.
        /// For example, with 1001 points, 500 gives true, while 0 or 1001 give false.
        /// </summary>
        internal unsafe static bool hasPartialProcInx(TraceStruct* trc, int iData)
        {
            int returnval;
            DataTrace* ptr = Module1.DataTraceAt(trc, iData);
            // tracePoints is called only when the field is positive, because && evaluates its
            // right side only after the left side is true.
            if (ptr->markerIndminus1000 > 0 && ptr->markerIndminus1000 < Module1.tracePoints(trc, iData))
            {
                returnval = 1;
            }
            else
            {
                returnval = 0;
            }
            return returnval > 0;
        }

        /// <summary>
        /// Returns false unless linecolorMut equals 1. The rest depends on whether the data trace
        /// at -1 is partial, as defined by hasPartialProcInx.
        /// </summary>
        internal unsafe static bool isWaveformTraceView(TraceStruct* trc)
        {
            int returnval;
            if (trc->linecolorMut != 1)
            {
                returnval = 0;
                return returnval > 0;
            }

            int returnval_tmp;
            DataTrace* ptr = Module1.DataTraceAt(trc, -1);
            returnval_tmp = 0;

            // This repeats the hasPartialProcInx test inline for iData -1.
            if (ptr->markerIndminus1000 > 0)
            {
                if (ptr->markerIndminus1000 < Module1.tracePoints(trc, -1))
                {
                    returnval_tmp = 1;
                }
            }

            // For a partial trace, only formats 2 to 5 and 16 qualify. For example, format 0 gives
            // false here.
            if (returnval_tmp > 0)
            {
                int num = trc->displayFormat;
                switch (num)
                {
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 16:
                        returnval = 1;
                        break;
                    default:
                        returnval = 0;
                        break;
                }
                return returnval > 0;
            }
            // For a full or unset trace every format qualifies except 8 to 14. So format 0 gives
            // true here, while the partial case above rejects it.
            int num2 = trc->displayFormat;
            if (num2 != 8 && num2 != 9 && num2 != 10 && num2 != 11 && num2 != 12 && num2 != 13 && num2 != 14)
            {
                returnval = 1;
            }
            else
            {
                returnval = 0;
            }
            return returnval > 0;
        }

        /// <summary>
        /// Gives one more row than asked for. For example, Height 15 and 3 rows give 15 × 3 + 15 =
        /// 60.
        /// </summary>
        internal static int textRowsHeight(Size szChar, int rows)
        {
            int x = szChar.Height * rows;
            return szChar.Height + x;
        }

        /// <summary>
        /// Rows sit one Height apart, offset by a third of Height. For example, Top 10, Height 15
        /// and row 1 give 10 + 15 + 5 = 30.
        /// </summary>
        internal static int textRowY(Rectangle rc, Size szChar, int row)
        {
            int num = szChar.Height * row + szChar.Height / 3;
            return rc.Top + num;
        }

        internal static int textRowAtY(Rectangle rc, Size szChar, int y)
        {
            int result;
            // A zero height returns -1 rather than dividing by zero.
            if (szChar.Height == 0)
            {
                result = -1;
            }
            else
            {
                // This takes back half a character height before dividing, so it is not an exact
                // inverse of textRowY, which adds a third. For example, Top 10, Height 15 and y 45 give
                // (45 - 7 - 10) / 15 = 1. Integer division rounds toward zero, so a y just above
                // the area can still give row 0.
                int num = szChar.Height / 2;
                int num2 = rc.Top;
                int num3 = y - num;
                result = (num3 - num2) / szChar.Height;
            }
            return result;
        }

        /// <summary>
        /// The extra margin is one character height, not width. For example, Width 8, Height 15 and
        /// 10 columns give 80 + 15 = 95.
        /// </summary>
        internal static int textColumnsWidth(Size szChar, int cols)
        {
            int x = szChar.Width * cols;
            return szChar.Height + x;
        }

        /// <summary>
        /// Columns start half a character height in from Left. For example, Left 0, Width 8, Height
        /// 15 and column 5 give 40 + 7 = 47.
        /// </summary>
        internal static int textColumnX(Rectangle rc, Size szChar, int col)
        {
            int num = szChar.Width * col + szChar.Height / 2;
            return rc.Left + num;
        }

        /// <summary>
        /// Inverts textColumnX for exact positions: with the numbers above, x 47 gives (47 - 7 - 0)
        /// / 8 = 5.
        /// </summary>
        internal static int textColumnAtX(Rectangle rc, Size szChar, int x)
        {
            int result;
            if (szChar.Width == 0)
            {
                result = -1;
            }
            else
            {
                // This subtracts the same half-height margin that textColumnX adds. A zero width returns
                // -1 instead of dividing by zero.
                int num = szChar.Height / 2;
                int num2 = rc.Left;
                int num3 = x - num;
                result = (num3 - num2) / szChar.Width;
            }
            return result;
        }

        /// <summary>
        /// Uses the ANSI form, so lptm must be the ANSI TEXTMETRIC layout. The result is nonzero on
        /// success and zero on failure.
        /// </summary>
        internal unsafe static int GetTextMetrics(HDC__* hdc, tagTEXTMETRICA* lptm)
        {
            return GetTextMetricsA(hdc, lptm);
        }

        /// <summary>
        /// Does the same test as isVectorCord.
        /// </summary>
        internal static bool isComplexPlaneCord(int cord)
        {
            int returnval;
            if (cord == 8 || cord == 9 || cord == 10 || cord == 11)
            {
                returnval = 1;

                return returnval > 0;
            }
            returnval = 0;
            return returnval > 0;
        }

        /// <summary>
        /// Does the same test as isAmplitudeCord.
        /// </summary>
        internal static bool isMagOrDbCord(int cord)
        {
            int returnval;
            if (cord == 2 || cord == 3 || cord == 4 || cord == 5 || cord == 16)
            {
                returnval = 1;
                return returnval > 0;
            }
            returnval = 0;
            return returnval > 0;

        }

        /// <summary>
        /// Does the same test as isEyeDiagramCord.
        /// </summary>
        internal static bool isEyeCordType(int cord)
        {
            int returnval;
            if (cord == 12 || cord == 13 || cord == 14)
            {
                returnval = 1;
                return returnval > 0;
            }
            returnval = 0;
            return returnval > 0;
        }

        /// <summary>
        /// Does the same test as hasPartialProcInx.
        /// </summary>
        internal unsafe static bool isProcInxPartial(TraceStruct* trc, int iData)
        {
            int returnval;
            DataTrace* ptr = Module1.DataTraceAt(trc, iData);
            if (ptr->markerIndminus1000 > 0 && ptr->markerIndminus1000 < Module1.tracePoints(trc, iData))
            {
                returnval = 1;
            }
            else
            {
                returnval = 0;
            }
            return returnval > 0;
        }

        /// <summary>
        /// Has the same logic and results as isWaveformTraceView.
        /// </summary>
        internal unsafe static bool isWaveformPlot(TraceStruct* trc)
        {
            int returnval;
            if (trc->linecolorMut != 1)
            {
                returnval = 0;
                return returnval > 0;
            }
            DataTrace* ptr = Module1.DataTraceAt(trc, -1);
            int returnval_tmp = 0;
            if (ptr->markerIndminus1000 > 0)
            {
                if (ptr->markerIndminus1000 < Module1.tracePoints(trc, -1))
                {
                    returnval_tmp = 1;
                }
            }

            if (returnval_tmp > 0)
            {
                int num = trc->displayFormat;
                switch (num)
                {
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 16:
                        returnval = 1;
                        break;
                    default:
                        returnval = 0;
                        break;
                }
                return returnval > 0;
            }
            int num2 = trc->displayFormat;
            if (num2 != 8 && num2 != 9 && num2 != 10 && num2 != 11 && num2 != 12 && num2 != 13 && num2 != 14)
            {
                returnval = 1;
            }
            else
            {
                returnval = 0;
            }
            return returnval > 0;
        }
        
        /// <summary>
        /// Any nonzero value is true, including negatives such as -1.
        /// </summary>
        internal static bool intToBool(int bVal)
        {
            int returnval;
            if (bVal == 0)
            {
                returnval = 0;
            }
            else
            {
                returnval = 1;
            }
            return returnval == 1;
        }

        /// <summary>
        /// Has an empty body; no work happens when drawing begins.
        /// </summary>
        internal unsafe static void CtlOnDrawBegin(TraceStruct* trc)
        {
            return;
        }

        internal unsafe static void CtlOnDrawEnd(TraceStruct* trc)
        {
            return;
        }

        /// <summary>
        /// Each CtlOn hook below follows one pattern: find the managed control from the native
        /// pointer in trc-&gt;cntl, wrap the native pointers as IntPtr, and call the matching
        /// control method.
        /// </summary>
        internal unsafe static void CtlOnDrawBeforeBackground(TraceStruct* trc, HDC__* hdc, HDC__* hdcQuery)
        {
            IntPtr num = new IntPtr(trc->cntl);
            // A lookup that finds no control returns null, and the hook then does nothing, so a
            // trace with no live control draws without the managed callbacks.
            DrawEngineCtl drawEngineCtl = DrawEngineCtl.CtlFromThis(num);
            if (drawEngineCtl != null)
            {
                IntPtr hdcQuery2 = new IntPtr(hdcQuery);
                IntPtr hdc2 = new IntPtr(hdc);
                IntPtr trc2 = new IntPtr(trc);
                drawEngineCtl.CtlOnDrawBeforeBackground(trc2, hdc2, hdcQuery2);
            }
            return;
        }

        /// <summary>
        /// Only the method called differs from the previous hook; the lookup and the null guard are
        /// the same.
        /// </summary>
        internal unsafe static void CtlOnDrawBackground(TraceStruct* trc, HDC__* hdc, HDC__* hdcQuery)
        {
            IntPtr num = new IntPtr(trc->cntl);
            DrawEngineCtl drawEngineCtl = DrawEngineCtl.CtlFromThis(num);
            if (drawEngineCtl != null)
            {
                IntPtr hdcQuery2 = new IntPtr(hdcQuery);
                IntPtr hdc2 = new IntPtr(hdc);
                IntPtr trc2 = new IntPtr(trc);
                drawEngineCtl.CtlOnDrawBackground(trc2, hdc2, hdcQuery2);
            }
            return;
        }

        internal unsafe static void CtlOnDrawBeforeData(TraceStruct* trc, HDC__* hdc, HDC__* hdcQuery)
        {
            IntPtr num = new IntPtr(trc->cntl);
            DrawEngineCtl drawEngineCtl = DrawEngineCtl.CtlFromThis(num);
            if (drawEngineCtl != null)
            {
                IntPtr hdcQuery2 = new IntPtr(hdcQuery);
                IntPtr hdc2 = new IntPtr(hdc);
                IntPtr trc2 = new IntPtr(trc);
                drawEngineCtl.CtlOnDrawBeforeData(trc2, hdc2, hdcQuery2);
            }
            return;
        }

        internal unsafe static void CtlOnDrawData(TraceStruct* trc, HDC__* hdc, HDC__* hdcQuery)
        {
            IntPtr num = new IntPtr(trc->cntl);
            DrawEngineCtl drawEngineCtl = DrawEngineCtl.CtlFromThis(num);
            if (drawEngineCtl != null)
            {
                IntPtr hdcQuery2 = new IntPtr(hdcQuery);
                IntPtr hdc2 = new IntPtr(hdc);
                IntPtr trc2 = new IntPtr(trc);
                drawEngineCtl.CtlOnDrawData(trc2, hdc2, hdcQuery2);
            }
            return;
        }

        internal unsafe static void CtlOnDrawBeforeDataTrace(TraceStruct* trc, HDC__* hdc, HDC__* hdcQuery)
        {
            IntPtr num = new IntPtr(trc->cntl);
            DrawEngineCtl drawEngineCtl = DrawEngineCtl.CtlFromThis(num);
            if (drawEngineCtl != null)
            {
                IntPtr hdcQuery2 = new IntPtr(hdcQuery);
                IntPtr hdc2 = new IntPtr(hdc);
                IntPtr trc2 = new IntPtr(trc);
                drawEngineCtl.CtlOnDrawBeforeDataTrace(trc2, hdc2, hdcQuery2);
            }
            return;
        }

        internal unsafe static void CtlOnDrawDataTrace(TraceStruct* trc, HDC__* hdc, HDC__* hdcQuery)
        {
            IntPtr num = new IntPtr(trc->cntl);
            DrawEngineCtl drawEngineCtl = DrawEngineCtl.CtlFromThis(num);
            if (drawEngineCtl != null)
            {
                IntPtr hdcQuery2 = new IntPtr(hdcQuery);
                IntPtr hdc2 = new IntPtr(hdc);
                IntPtr trc2 = new IntPtr(trc);
                drawEngineCtl.CtlOnDrawDataTrace(trc2, hdc2, hdcQuery2);
            }
            return;
        }

        internal unsafe static void CtlOnDrawBeforeMarker(TraceStruct* trc, HDC__* hdc, HDC__* hdcQuery)
        {
            IntPtr num = new IntPtr(trc->cntl);
            DrawEngineCtl drawEngineCtl = DrawEngineCtl.CtlFromThis(num);
            if (drawEngineCtl != null)
            {
                IntPtr hdcQuery2 = new IntPtr(hdcQuery);
                IntPtr hdc2 = new IntPtr(hdc);
                IntPtr trc2 = new IntPtr(trc);
                drawEngineCtl.CtlOnDrawBeforeMarker(trc2, hdc2, hdcQuery2);
            }
            return;
        }

        internal unsafe static void CtlOnDrawMarker(TraceStruct* trc, HDC__* hdc, HDC__* hdcQuery)
        {
            IntPtr num = new IntPtr(trc->cntl);
            DrawEngineCtl drawEngineCtl = DrawEngineCtl.CtlFromThis(num);
            if (drawEngineCtl != null)
            {
                IntPtr hdcQuery2 = new IntPtr(hdcQuery);
                IntPtr hdc2 = new IntPtr(hdc);
                IntPtr trc2 = new IntPtr(trc);
                drawEngineCtl.CtlOnDrawMarker(trc2, hdc2, hdcQuery2);
            }
            return;
        }

        internal unsafe static void CtlOnDrawCustomMarker(TraceStruct* trc, HDC__* hdc, HDC__* hdcQuery)
        {
            IntPtr num = new IntPtr(trc->cntl);
            DrawEngineCtl drawEngineCtl = DrawEngineCtl.CtlFromThis(num);
            if (drawEngineCtl != null)
            {
                IntPtr hdcQuery2 = new IntPtr(hdcQuery);
                IntPtr hdc2 = new IntPtr(hdc);
                IntPtr trc2 = new IntPtr(trc);
                drawEngineCtl.CtlOnDrawCustomMarker(trc2, hdc2, hdcQuery2);
            }
            return;
        }

        /// <summary>
        /// The null guard and the pointer wrapping are the same as in the hooks above.
        /// </summary>
        internal unsafe static void CtlChainDrawData(TraceStruct* trc, HDC__* hdc, HDC__* hdcQuery)
        {
            IntPtr num = new IntPtr(trc->cntl);
            DrawEngineCtl drawEngineCtl = DrawEngineCtl.CtlFromThis(num);
            if (drawEngineCtl != null)
            {
                IntPtr hdcQuery2 = new IntPtr(hdcQuery);
                IntPtr hdc2 = new IntPtr(hdc);
                IntPtr trc2 = new IntPtr(trc);
                drawEngineCtl.CtlChainDrawData(trc2, hdc2, hdcQuery2);
            }
            return;
        }

        /// <summary>
        /// Has an empty body; no work happens after unit conversion.
        /// </summary>
        internal unsafe static void CtlOnAfterUnitConvert(TraceStruct* trc)
        {
            return;
        }
    }
}
