/*
 * Enumerates the reaction kinds: Flinch, Instafail, Pitfall and Destroy.
 */
using UnityEngine;

public enum ReactionType
{
    Flinch,
    Instafail,
    Pitfall,
    Destroy
}
