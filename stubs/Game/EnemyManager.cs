// Stand-in for the host game's enemy manager: a plain replacement that spawns, hits and removes
// enemies and updates the live ones every frame. RemoveEnemy is patched by the mod.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Assets.Scripts.Actors.Enemies;
using UnityEngine;

namespace Assets.Scripts.Managers;

public class EnemyManager : MonoBehaviour
{
    private readonly List<Enemy> _enemies = new();

    public Enemy SpawnEnemy(uint id, float maxHp, Vector3 position)
    {
        var enemyObject = new GameObject($"Enemy {id}");
        enemyObject.transform.position = position;
        var enemy = enemyObject.AddComponent<Enemy>();
        enemy.InitEnemy(new EnemyData { hp = maxHp }, id);
        _enemies.Add(enemy);
        return enemy;
    }

    /// <summary>An enemy whose hp reaches 0 or less dies: it is removed, then its object destroyed.</summary>
    public void Hit(Enemy enemy, float damage)
    {
        enemy.Damage(damage);
        if (enemy.hp > 0f)
            return;
        RemoveEnemy(enemy);
        Object.Destroy(enemy.gameObject);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveEnemy(Enemy enemy)
    {
        _enemies.Remove(enemy);
    }

    private void Update()
    {
        foreach (var enemy in _enemies.ToArray())
        {
            if (enemy != null)
                enemy.MyUpdate();
        }
    }
}
