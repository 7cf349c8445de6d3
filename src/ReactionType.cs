using UnityEngine;

/// <summary>
/// Reaction kinds. Unity stores enums by number, so the order must stay fixed.
/// </summary>
public enum ReactionType
{
    GenericFlinch,
    Instafail,
    Pitfall
}
