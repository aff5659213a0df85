/*
 * Integer rectangle and point structs with sequential field layout, matching native rectangle and
 * point shapes.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraLor.WindowPlacement;

[StructLayout(LayoutKind.Sequential)]
[Serializable]
public struct RECT(int left, int top, int right, int bottom)
{
   public int Left = left;
   public int Top = top;
   public int Right = right;
   public int Bottom = bottom;

   /// <summary>
   /// Edges 10, 20, 110, 70 give width 100 and height 50.
   /// </summary>
   public int Width  => Right  - Left;
   public int Height => Bottom - Top;
}

[StructLayout(LayoutKind.Sequential)]
[Serializable]
public struct POINT(int x, int y)
{
   public int X = x;
   public int Y = y;
}
