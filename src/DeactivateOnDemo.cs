/*
 * Declares a component with no members, so attaching it runs no code of its own.
 */
using UnityEngine;

public class DeactivateOnDemo : MonoBehaviour
{
}
