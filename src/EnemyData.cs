using UnityEngine;

/// <summary>
/// Holds no fields or members here; nothing in the shown scripts refers to it.
/// </summary>
public class EnemyData
{
}
