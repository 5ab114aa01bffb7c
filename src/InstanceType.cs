/// <summary>
/// Byte-sized instance kinds numbered 1 to 20 with no zero member, so a default value of 0 matches
/// no named kind.
/// </summary>
public enum InstanceType : byte
{
    Building = 1,
    Vehicle = 2,
    District = 3,
    Citizen = 4,
    NetNode = 5,
    NetSegment = 6,
    ParkedVehicle = 7,
    TransportLine = 8,
    CitizenInstance = 9,
    Prop = 10,
    Tree = 11,
    Event = 12,
    NetLane = 13,
    BuildingProp = 14,
    NetLaneProp = 15,
    Disaster = 16,
    Lightning = 17,
    RadioChannel = 18,
    RadioContent = 19,
    Park = 20
}
