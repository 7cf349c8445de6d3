/*
 * Enumerates the hazard kinds: JumpOver, SlideUnder, Either, Neither and Trigger.
 */
using UnityEngine;

    public enum HazardType
    {
        JumpOver,
        SlideUnder,
        Either,
        Neither,
        Trigger
    }
