/*
 * Marker component: PlayerController treats any trigger object carrying it as a collectible gem.
 */
using UnityEngine;

public class Gem : MonoBehaviour
{
}
