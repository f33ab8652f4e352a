/*
 * Integer codes for the game's states: home, running, pause, win, lost, prestige, game-mode switch
 * and reset.
 */
using UnityEngine;

namespace IdleDefense
{
    public class GAME_STATE
    {
        public const int HOME = 0;
        public const int RUNNING = 1;
        public const int PAUSE = 2;
        public const int WIN = 3;
        public const int LOST = 4;
        public const int PRESTIGE = 5;
        public const int SWITCH_GAME_MODE = 6;
        public const int RESET = 7;
    }
}
