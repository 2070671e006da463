/*
 * Player control kinds as bit flags; every AI_ difficulty value also sets the AI bit, for example
 * 18 = 16 + 2.
 */
using System;

[Flags]
public enum EPlayerIntelligenceLevel : uint
{
    None = 0u,
    Human = 1u,
    AI = 2u,
    Replay = 4u,
    Online = 8u,
    AI_PlainStupid = 18u,
    AI_Easy = 34u,
    AI_Medium = 66u,
    AI_Hard = 130u,
    AI_Scripted = 258u,
}
