/// <summary>
/// Tools the player can hold. None means no tool is needed; Default means nothing usable.
/// </summary>
public enum ToolType
{
    None,
    Default,
    Shotgun,
    Mutagen,
    TomatoGrenade,
    GarnetGrenade,
    Shovel,
    Hoe,
    WateringCan
}
