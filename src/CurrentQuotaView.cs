/*
 * Declares an empty component that has no fields or behaviour.
 */
using TMPro;
using UnityEngine;
using Zenject;

public class CurrentQuotaView : MonoBehaviour
{
}
