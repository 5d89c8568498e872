/*
 * Sends Unity Analytics events for the cottage onboarding tutorial (start, each step and
 * completion), for reaching the daily point cap, and for a finished pastime game. Each method is a
 * standalone static call with no shared state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public static class AnalyticsUtils {
  public static void FireUnityAnalyticsCottageOnboardingStart() {
    AnalyticsEvent.TutorialStart("CottageOnboarding");
  }

  public static void FireUnityAnalyticsCottageOnboardingEvent() {
    // The step reported is whatever SaveData.onboardingStepNumber holds at the moment of the call.
    AnalyticsEvent.TutorialStep(SaveData.onboardingStepNumber, "CottageOnboarding");
  }

  public static void FireUnityAnalyticsCottageOnboardingComplete() {
    AnalyticsEvent.TutorialComplete("CottageOnboarding");
  }

  public static void FirePointGoalHitEvent(int dailyGoal) {
    AnalyticsEvent.Custom("PointGoalCapHit", new Dictionary<string, object> {
      { "cap", dailyGoal }
    });
  }

  public static void FirePastimeCompletedEvent(string pastimeName, int rewardsEarned, int score, 
                                                int timeInSeconds, bool won, int earnedSoFar) {
    // The outcome is sent as the string "Won" or "Lost", not a boolean, and earnedSoFar is
    // reported under "earnedInSession".
    AnalyticsEvent.GameOver(pastimeName, new Dictionary<string, object> {
        { "score", score },
        { "rewards", rewardsEarned },
        { "time", timeInSeconds },
        { "patimeWon", won ? "Won" : "Lost"},
        { "earnedInSession", earnedSoFar },
      });
  }
}
