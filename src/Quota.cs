/*
 * A quota asset with three fixed parts, each a QuotaElement holding expected cultures and a
 * reward. OnEnable resets each part's progress when the asset loads or is instantiated, Initialize
 * injects the rewards, and TryGet looks up a part by enum.
 */
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "Quota", menuName = "Configs/Quotas/Quota")]
public class Quota : ScriptableObject
{
    [field: SerializeField] public QuotaElement Main { get; private set; } = new(Element.Main);
    [field: SerializeField] public QuotaElement Sub1 { get; private set; } = new(Element.Sub1);
    [field: SerializeField] public QuotaElement Sub2 { get; private set; } = new(Element.Sub2);

    public void Initialize(DiContainer container)
    {
        Main.Initialize(container);
        Sub1.Initialize(container);
        Sub2.Initialize(container);
    }
    
    private void OnEnable()
    {
        Main.Refresh();
        Sub1.Refresh();
        Sub2.Refresh();
    }

    public bool TryGet(Element element, out QuotaElement quota)
    {
        quota = null;

        switch (element)
        {
            case Element.Main:
                quota = Main;
                break;
            case Element.Sub1:
                quota = Sub1;
                break;
            case Element.Sub2:
                quota = Sub2;
                break;
        }

        // A part with no expected entries counts as absent, so delivery into it is refused
        // upstream.
        return quota != null && quota.IsEmpty == false;
    }

    public override string ToString() => $"Main: {Main},\nSub1: {Sub1},\nSub2: {Sub2}";

    public enum Element
    {
        Main, Sub1, Sub2,
    }
}
