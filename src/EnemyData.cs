using UnityEngine;

/// <summary>
/// Holds no fields or members; no script refers to it.
/// </summary>
public class EnemyData
{
}
