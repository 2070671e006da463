/*
 * Wagon border sides, declared as a Flags enum with None as zero.
 */
using System;

[Flags]
public enum EWagonBorderSide
{
    None = 0,
    Top = 1,
    Bottom = 2,
    Left = 3,
    Right = 4,
}
