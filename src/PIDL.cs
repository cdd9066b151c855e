/*
 * Builds, measures and copies Windows shell item ID lists in unmanaged memory. Each item is a
 * 16-bit size that counts its own 2-byte header, followed by its data, and a zero size ends the
 * list. Size, Next and IsTerminator walk a list, and the other methods are built on them. Lists
 * from Create, Concat and Copy are allocated with AllocCoTaskMem and are released through Free.
 */
using System;
using System.Runtime.InteropServices;

namespace LogicNP.EZShellExtensions {

	[ComVisible(false)]
	class PIDL {

		/// <summary>
		/// Two bytes: the width of the size field that starts every item and that forms the
		/// terminator.
		/// </summary>
		internal static int HeaderSize=Marshal.SizeOf(typeof(ushort));
		
		[DllImport("shell32.dll")]
		private static extern int SHGetMalloc(out IntPtr ppMalloc);

		static internal void Free(IntPtr pidl) {
			Marshal.FreeCoTaskMem(pidl);
		}
		static internal IntPtr Alloc(int size) {
			IntPtr ptr = Marshal.AllocCoTaskMem(size);
			if (ptr == IntPtr.Zero)
				throw(new OutOfMemoryException());
			return ptr;
		}
		/// <summary>
		/// The root is an already terminated list whose terminator is dropped, and each pidls entry
		/// is raw data without a header. Example: a 10-byte root and one 4-byte entry give 2 + 8 +
		/// 6 = 16 bytes.
		/// </summary>
		static internal IntPtr Create(byte[] rootLPIFQ, byte[][] pidls) {
			int size=HeaderSize; // terminator
			if (rootLPIFQ != null)
				size += rootLPIFQ.Length - HeaderSize;
			if (pidls != null && pidls.Length > 0) {
				foreach(byte[] pidl in pidls) {
					size += pidl.Length + HeaderSize;
				}
			}
			IntPtr ptr, ptr2;
			ptr = Alloc(size);
			ptr2 = ptr;
			if (rootLPIFQ != null) {
				Marshal.Copy(rootLPIFQ, 0, ptr2, rootLPIFQ.Length - HeaderSize);
				ptr2 = Win32.AdvancePtr(ptr2, rootLPIFQ.Length - HeaderSize);
			}
			if (pidls != null && pidls.Length > 0) {
				foreach(byte[] pidl in pidls) {
					// The stored size includes the header itself, so Next can skip an item by its
					// size alone.
					Marshal.WriteInt16(ptr2, (short)(pidl.Length + HeaderSize));
					ptr2 = Win32.AdvancePtr(ptr2, HeaderSize);
					Marshal.Copy(pidl, 0, ptr2, pidl.Length);
					ptr2 = Win32.AdvancePtr(ptr2, pidl.Length);
				}
			}
			Marshal.WriteInt16(ptr2, 0);
			return ptr;
		}
		static internal IntPtr Create(byte[] data) {
			if (data == null)
				return IntPtr.Zero;
			IntPtr ptr, ptr2;
			// One item plus a terminator: 6 data bytes allocate 10 bytes and store a size of 8.
			ptr = Alloc(HeaderSize + HeaderSize + data.Length);
			ptr2 = ptr;
			unsafe {
				*((ushort*)(void*)ptr2) = (ushort)(data.Length + HeaderSize);
			}
			ptr2 = (IntPtr)((long)ptr2 + HeaderSize);
			Marshal.Copy(data, 0, ptr2, data.Length);
			ptr2 = (IntPtr)((long)ptr2 + data.Length);
			unsafe {
				*((short*)(void*)ptr2) = (short)0;
			}
			return ptr;
		}
		static internal int Count(IntPtr ptr) {
			if (ptr == IntPtr.Zero)
				return 0;
			int count = 0;
			while (!IsTerminator(ptr)) {
				count++;
				ptr = Next(ptr);
			}
			return count;
		}
		/// <summary>
		/// Returns a pointer into the list, not a copy. For an empty list Next does not move, so
		/// the terminator itself is returned.
		/// </summary>
		static internal IntPtr Last(IntPtr ptr) {
			if (ptr == IntPtr.Zero)
				return IntPtr.Zero;
			IntPtr last = Next(ptr);
			while (!IsTerminator(last)) {
				ptr = last;
				last = Next(ptr);
			}
			return ptr;
		}
		/// <summary>
		/// Copies the whole list, including its terminator.
		/// </summary>
		static internal byte[] ToByteArray(IntPtr ptr) {
			if (ptr == IntPtr.Zero)
				return null;
			int size = TotalSize(ptr);
			if (size <= 0)
				return null;
			byte[] buf = new byte[size];
			Marshal.Copy(ptr, buf, 0, size);
			return buf;
		}
		/// <summary>
		/// Copies the first item with its header but without a terminator, so the result is not a
		/// terminated list.
		/// </summary>
		static internal byte[] ToByteArrayFirst(IntPtr ptr) {
			if (ptr == IntPtr.Zero)
				return null;
			int size = Size(ptr);
			if (size <= 0)
				return null;
			byte[] buf = new byte[size];
			Marshal.Copy(ptr, buf, 0, size);
			return buf;
		}

		static internal byte[] Data(IntPtr ptr) {
			if (ptr == IntPtr.Zero)
				return null;
			if (IsTerminator(ptr))
				return null;
			int size = DataSize(ptr);
			if (size <= 0)
				return null;
			byte[] buf = new byte[size];
			Marshal.Copy((IntPtr)((long)ptr + HeaderSize), buf, 0, size);
			return buf;
		}
		static internal IntPtr Concat(IntPtr ptr1, IntPtr ptr2) {
			if (ptr1 == IntPtr.Zero && ptr2 == IntPtr.Zero)
				return IntPtr.Zero;
			if (ptr1 == IntPtr.Zero)
				return Copy(ptr2);
			if (ptr2 == IntPtr.Zero)
				return Copy(ptr1);
			int size1 = TotalSize(ptr1);
			int size2 = TotalSize(ptr2);
			// Only one terminator is kept. Lists of 10 and 8 bytes give 16: ptr1's items, then
			// ptr2's items with ptr2's terminator.
			IntPtr newPtr = Alloc(size1 + size2 - HeaderSize);
			Win32.CopyMemory(newPtr, ptr1, size1 - HeaderSize);
			IntPtr ptrAdv;
			ptrAdv = Win32.AdvancePtr(newPtr, size1-HeaderSize);
			Win32.CopyMemory(ptrAdv, ptr2, size2);
			Marshal.WriteInt16(Win32.AdvancePtr(ptrAdv, size2 - HeaderSize), (short)0);
			return newPtr;
		}
		static internal IntPtr Copy(IntPtr ptr) {
			// TotalSize is 0 only for a null pointer, since any other list is at least 2 bytes.
			int size = TotalSize(ptr);
			if (size == 0)
				return IntPtr.Zero;
			IntPtr newPtr = Alloc(size);
			Win32.CopyMemory(newPtr, ptr, size);
			return newPtr;
		}
		static internal unsafe bool IsTerminator(IntPtr p) {
			return *((ushort*)(void*)p) == 0;
		}
		static internal int DataSize(IntPtr ptr) {
			return Size(ptr)-HeaderSize;
		}
		static internal unsafe int Size(IntPtr ptr) {
			return *((ushort*)(void*)ptr);
		}
		static internal IntPtr Next(IntPtr ptr) {
			return (IntPtr)((long)ptr + Size(ptr));
		}
		static internal int TotalSize(IntPtr ptr) {
			if (ptr == IntPtr.Zero)
				return 0;
			// Starts at HeaderSize to count the terminator, which the loop never adds.
			int totalSize=HeaderSize;
			IntPtr p=ptr;
			while (!IsTerminator(p)) {
				totalSize = totalSize + Size(p);
				p = Next(p);
			}
			return totalSize;
		}
	}
}
