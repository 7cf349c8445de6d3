/*
 * Declares an Animator state behaviour with no members, so it adds no callbacks.
 */
using UnityEngine;

public class SnakeState : StateMachineBehaviour {

}
