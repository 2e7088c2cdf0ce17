/*
 * On Start, gives the renderer a material picked at random from the list; integer Random.Range
 * excludes Count.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomMaterial : MonoBehaviour
{
    [SerializeField] private List<Material> _materials;
    [SerializeField] private Renderer _meshRenderer;

    private void Start()
    {
        Material material = _materials[Random.Range(0, _materials.Count)];

        _meshRenderer.material = material;
    }
}
