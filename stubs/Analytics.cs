// Stand-in for the maker's analytics library (CommonAnalytics): sends nothing; logs each event with the level's
// analystring to standard error and keeps the events (name and level) in `events`.
using System.Collections.Generic;
using UnityEngine;

public class CommonAnalytics {
    public interface LevelIdentifier {
        string analystring();
    }

    public static readonly List<string> events = new List<string>();

    static void Track(string name, LevelIdentifier level) {
        string e = name + " " + (level == null ? "-" : level.analystring());
        events.Add(e);
        Debug.Log("Analytics " + e);
    }

    public static void TrackNewGame(LevelIdentifier level) { Track("NewGame", level); }
    public static void TrackPauseHome(LevelIdentifier level) { Track("PauseHome", level); }
    public static void TrackGoodJob(LevelIdentifier level) { Track("GoodJob", level); }
    public static void TrackGoodJobNext(LevelIdentifier level) { Track("GoodJobNext", level); }
    public static void TrackGoodJobRetry(LevelIdentifier level) { Track("GoodJobRetry", level); }
    public static void TrackGoodJobHome(LevelIdentifier level) { Track("GoodJobHome", level); }
    public static void SolutionOKVideo(LevelIdentifier level) { Track("SolutionOKVideo", level); }
}
