// Stand-in for the host game's enemy class that the mod patches: a plain replacement with the
// members the mod reads. The patched methods are never inlined, so Harmony's patches always run.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Assets.Scripts.Actors.Enemies;

public class EnemyData
{
    public float hp;
}

public class Enemy : MonoBehaviour
{
    private const float HEAD_HEIGHT = 2f;

    public float hp;
    public float maxHp;
    public uint id;
    public EnemyData? enemyData;

    /// <summary>Where the enemy walks to; the game sets it.</summary>
    public Vector3 destination;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitEnemy(EnemyData data, uint id)
    {
        this.id = id;
        enemyData = data;
        maxHp = data.hp;
        hp = data.hp;
        destination = transform.position;
    }

    /// <summary>The enemy's own per-frame update: it walks to its destination in one step.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MyUpdate()
    {
        transform.position = destination;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(float damage)
    {
        hp -= damage;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDestroy() { }

    public float GetHpRatio() => hp / maxHp;

    public Vector3 GetHeadPosition() => transform.position + Vector3.up * HEAD_HEIGHT;
}
