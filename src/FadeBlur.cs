/*
 * Fades a blur material in each time the object is enabled. The shader's _Blur value rises from 0
 * at _speed per real second and stops at the _blur cap, for example reaching a cap of 4 after 2
 * seconds at speed 2.
 */
using UnityEngine;
using Zenject;

public class FadeBlur : MonoBehaviour
{
    [SerializeField] private Material _material;
    [SerializeField] private float _blur;
    [SerializeField] private float _speed;
    private float _value;

    static readonly int Blur = Shader.PropertyToID("_Blur");

    private void OnEnable()
    {
        _value = 0;
    }

    private void Update()
    {
        _material.SetFloat(Blur, Mathf.Min(_value, _blur));
        // Unscaled time keeps the fade running while the game is paused at time scale 0.
        _value += Time.unscaledDeltaTime * _speed;
    }
}
