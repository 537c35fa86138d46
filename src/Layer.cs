/*
 * Defines input layers as single bits so a listener can belong to several at once. Manager
 * delivers to a listener when its layers and the current layer share a bit: Game|Map with Map
 * current gives 8 & 8 = 8, so it is delivered. None never matches, and All matches any nonzero
 * layer.
 */
using System;

namespace Input
{
    [Flags]
    public enum Layer
    {
        None = 0,
        TippsieTips = 1 << 0,
        Game = 1 << 1,
        DeathSequence = 1 << 2,
        Map = 1 << 3,
        PauseMenu = 1 << 4,
        Chest = 1 << 5,
        Cutscene = 1 << 6,
        PreCutscene = 1 << 7,
        Layer8 = 1 << 8,
        Layer9 = 1 << 9,
        Layer10 = 1 << 10,
        Layer11 = 1 << 11,
        Layer12 = 1 << 12,
        Layer13 = 1 << 13,
        Layer14 = 1 << 14,
        Layer15 = 1 << 15,
        Layer16 = 1 << 16,
        Layer17 = 1 << 17,
        Layer18 = 1 << 18,
        Layer19 = 1 << 19,
        Layer20 = 1 << 20,
        Layer21 = 1 << 21,
        Layer22 = 1 << 22,
        Layer23 = 1 << 23,
        Layer24 = 1 << 24,
        Layer25 = 1 << 25,
        Layer26 = 1 << 26,
        Layer27 = 1 << 27,
        Layer28 = 1 << 28,
        Layer29 = 1 << 29,
        Layer30 = 1 << 30,
        Layer31 = 1 << 31,

        All = ~0,
    }
}
