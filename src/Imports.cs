/*
 * Defines small sequential structures and three enums for native interop; field order in each
 * structure is its memory layout, so reordering fields changes what native code reads.
 */
using System;
using System.Drawing;
using LogicNP.EZShellExtensions;

#pragma warning disable 169
#pragma warning disable 649

namespace Interop
{
	#region Structures

	internal struct Bounds
	{
		internal int Left;
		internal int Top;
		internal int Right;
		internal int Bottom;
		internal int Padding;
	}

	internal struct Coordinate
	{
		internal int X;
		internal int Y;
	}

	internal struct Dimensions
	{
		internal int Width;
		internal int Height;
	}

	internal struct Metrics
	{
		internal uint Width;
		internal uint Height;
		internal uint Depth;
		internal uint Stride;
		internal uint Offset;
		internal uint Pitch;
		internal uint Extent;
	}

	internal struct FindDataRecord
	{
		internal uint Size;
		internal uint Type;
		internal uint Count;
		internal uint Attributes;
		internal uint Flags;
		internal IntPtr Handle;
		internal IntPtr Tag;
		internal IntPtr Reserved;
		internal IntPtr Context;
		/// <summary>
		/// With no CharSet given, this string field marshals as ANSI by default.
		/// </summary>
		internal string Name;
		internal uint Limit;
		internal IntPtr Cookie;
	}
	#endregion

	#region Enums

	/// <summary>
	/// Each member is a distinct bit, so states combine with bitwise OR, e.g. Selected | Focused
	/// gives 3.
	/// </summary>
	[Flags]
	internal enum ItemFlags : uint
	{
		Selected = 1u,
		Focused = 2u,
		Checked = 4u,
		Hidden = 8u,
		Highlighted = 16u,
		Pressed = 32u,
		Disabled = 64u,
	}

	internal enum PanelSide : int
	{
		Primary = 1,
		Secondary = 2,
	}

	/// <summary>
	/// Values start at 1, so a zero message matches no member.
	/// </summary>
	internal enum NotifyKind : int
	{
		Open = 1,
		Close = 2,
	}
	#endregion
}
