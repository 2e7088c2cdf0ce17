using UnityEngine;

/// <summary>
/// Anything that can be hit by a weapon or a projectile.
/// </summary>
public interface IDamageable
{
    void TakeDamage(float damage, Vector3 hitPoint, AudioClip audioClip = null);
}
