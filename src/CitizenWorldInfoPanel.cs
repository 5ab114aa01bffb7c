/// <summary>
/// The info panel of a citizen: the person panel's happiness, occupation, workplace and status.
/// </summary>
public class CitizenWorldInfoPanel : HumanWorldInfoPanel
{
}
