// The host's part (not Unity API) for animators: what an Animator Controller asset would give an
// Animator here, as it is not rebuilt. The first state added is the default one; transitions are
// conditions the host writes (e.g. a => a.GetBool("ShouldSleep")), checked after each update.
using System;
using UnityEngine;

public static partial class UnityHost
{
    /// <summary>Gives the animator a state of the given length (seconds) with its behaviours; the first one added is entered first.</summary>
    public static void AddAnimatorState(Animator animator, string stateName, float length, params StateMachineBehaviour[] behaviours) =>
        animator.AddState(stateName, length, true, behaviours);

    /// <summary>From a state (null: from any state) to another when the condition holds.</summary>
    public static void AddAnimatorTransition(Animator animator, string fromState, string toState, Func<Animator, bool> condition) =>
        animator.AddTransition(fromState, toState, condition);

    /// <summary>Leaves the current state and enters this one now (OnStateExit, OnStateEnter).</summary>
    public static void GoToAnimatorState(Animator animator, string stateName, float normalizedTime = 0f) =>
        animator.GoTo(stateName, normalizedTime);

    /// <summary>The state the animator plays, or null before it entered one.</summary>
    public static string AnimatorStateName(Animator animator) => animator.CurrentStateName;
}
