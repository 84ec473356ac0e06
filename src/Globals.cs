/*
 * Shared tuning values for player counts, PIN and DNA sizes, timers and game-count intervals. They
 * are static fields rather than constants, so code can change them at runtime.
 */
using UnityEngine;

public class Globals
{
    public static int DNA_COUNT = 3;
    public static int PIN_LENGTH = 4;
    public static int MIN_PLAYERS = 5;
    public static int MAX_PLAYERS = 9;
    public static int FREE_MAX_PLAYERS = 7;

    public static float EVENT_DESC_TIME = 60f;
    public static float EVENT_TIME = 60f;
    public static float VOTE_START_TIME = 120f;
    public static float VOTE_GUARD_TIME = 30f;
    public static float MAX_HIDDEN_COUNT = 0.33f;
    public static float REVIEW_GAME_INTERVAL = 4;
    public static float BUY_GAME_INTERVAL = 3;
}
