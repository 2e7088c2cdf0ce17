/*
 * A physics projectile that flies at the velocity set by Launch, damages an IDamageable on the
 * configured layer at the first non-trigger contact, and destroys itself on that contact or when
 * its lifetime ends.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    [SerializeField] private Rigidbody _rb;
    [SerializeField] private float _lifetime = 5f;
    [SerializeField] private string _layerName;
    [SerializeField] private AudioClip _audioClip;

    private int _layerTarget;

    private float _damage;

    private void Awake()
    {
        // NameToLayer returns -1 for an unknown name, which no object's layer equals, so nothing
        // would take damage.
        _layerTarget = LayerMask.NameToLayer(_layerName);

        Destroy(gameObject, _lifetime);
    }

    public void Launch(Vector3 direction, float speed, float damage)
    {
        _rb.linearVelocity = direction * speed;
        _damage = damage;
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.isTrigger)
            return;

        if (collider.gameObject.layer == _layerTarget
        && collider.gameObject.TryGetComponent<IDamageable>(out var damageable))
            damageable.TakeDamage(_damage, Vector3.one, _audioClip);

        Destroy(gameObject);
    }
}
