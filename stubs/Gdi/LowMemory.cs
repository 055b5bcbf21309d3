// Stand-in for the C runtime heap of the graph control's native code (malloc/free/new/delete,
// halloc/hfree, MyFree, memmove, strncpy, islower/toupper, ceil). The engine keeps pointers in
// 4-byte slots, so its memory must lie below 2 GiB also in a 64-bit process: one region is mapped
// low with mmap (MAP_32BIT on x86_64, an address hint on arm64) and handed out in power-of-two
// blocks with free lists.
using System;
using System.Runtime.InteropServices;

namespace Agilent.SA.Graph.DrawEngine
{
	internal unsafe partial class Module1
	{
		[DllImport("libc", SetLastError = true)]
		private static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);
		[DllImport("libc")]
		private static extern int munmap(IntPtr addr, UIntPtr length);

		private const int PROT_READ_WRITE = 3;
		private const int MAP_PRIVATE_ANONYMOUS = 0x22;
		private const int MAP_32BIT = 0x40;
		private const long ArenaSize = 128L << 20;
		private const int MinClass = 4;         // 16 bytes
		private const int MaxClass = 27;        // 128 MiB

		private static readonly object s_heapLock = new object();
		private static byte* s_arena;
		private static long s_arenaUsed;
		private static readonly IntPtr[] s_freeLists = new IntPtr[MaxClass + 1];

		private static byte* ArenaBase()
		{
			if (s_arena != null)
				return s_arena;
			IntPtr p = new IntPtr(-1);
			if (RuntimeInformation.ProcessArchitecture == Architecture.X64)
				p = mmap(IntPtr.Zero, (UIntPtr)(ulong)ArenaSize, PROT_READ_WRITE, MAP_PRIVATE_ANONYMOUS | MAP_32BIT, -1, IntPtr.Zero);
			if (p == new IntPtr(-1) || (ulong)p.ToInt64() + ArenaSize > 0x80000000UL)
			{
				if (p != new IntPtr(-1))
					munmap(p, (UIntPtr)(ulong)ArenaSize);
				// No MAP_32BIT (arm64): ask for low addresses by hint until one is granted.
				for (long hint = 0x20000000L; hint < 0x78000000L; hint += 0x08000000L)
				{
					p = mmap(new IntPtr(hint), (UIntPtr)(ulong)ArenaSize, PROT_READ_WRITE, MAP_PRIVATE_ANONYMOUS, -1, IntPtr.Zero);
					if (p != new IntPtr(-1) && (ulong)p.ToInt64() + ArenaSize <= 0x80000000UL)
						break;
					if (p != new IntPtr(-1))
						munmap(p, (UIntPtr)(ulong)ArenaSize);
					p = new IntPtr(-1);
				}
			}
			if (p == new IntPtr(-1))
				throw new OutOfMemoryException("no memory below 2 GiB for the draw engine");
			s_arena = (byte*)p;
			return s_arena;
		}

		/// <summary>Block of at least size bytes, zero-filled, below 2 GiB; 8 header bytes hold the size class.</summary>
		internal static void* malloc(uint size)
		{
			int cls = MinClass;
			while ((1L << cls) < (long)size + 8)
				cls++;
			if (cls > MaxClass)
				return null;
			lock (s_heapLock)
			{
				byte* block;
				if (s_freeLists[cls] != IntPtr.Zero)
				{
					block = (byte*)s_freeLists[cls];
					s_freeLists[cls] = *(IntPtr*)(block + 8);
				}
				else
				{
					byte* arena = ArenaBase();
					if (s_arenaUsed + (1L << cls) > ArenaSize)
						return null;
					block = arena + s_arenaUsed;
					s_arenaUsed += 1L << cls;
				}
				*(long*)block = cls;
				byte* user = block + 8;
				for (long i = 0; i < (1L << cls) - 8; i++)
					user[i] = 0;
				return user;
			}
		}

		internal static void free(void* p)
		{
			if (p == null)
				return;
			byte* block = (byte*)p - 8;
			lock (s_heapLock)
			{
				int cls = (int)*(long*)block;
				*(IntPtr*)(block + 8) = s_freeLists[cls];
				s_freeLists[cls] = (IntPtr)block;
			}
		}

		internal static void free(uint p) { free((void*)p); }
		internal static void MyFree(uint p) { free((void*)p); }
		internal static void* @new(uint size) { return malloc(size); }
		internal static void delete(void* p) { free(p); }
		internal static void* halloc(int count, int size) { return malloc((uint)(count * size)); }
		internal static void hfree(void* p) { free(p); }

		internal static void memmove(void* dst, void* src, uint count)
		{
			Buffer.MemoryCopy(src, dst, count, count);
		}

		internal static sbyte* strncpy(sbyte* dst, sbyte* src, int count)
		{
			int i = 0;
			for (; i < count && src[i] != 0; i++)
				dst[i] = src[i];
			for (; i < count; i++)
				dst[i] = 0;
			return dst;
		}

		internal static int islower(int c) { return (c >= 'a' && c <= 'z') ? 1 : 0; }
		internal static int toupper(int c) { return (c >= 'a' && c <= 'z') ? c - 32 : c; }
		internal static double ceil(double x) { return Math.Ceiling(x); }
	}
}
