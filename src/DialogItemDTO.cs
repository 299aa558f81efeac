/// <summary>
/// Holds one dialog line: a Resources path for the character sprite, a character name and the
/// localization key of the text.
/// </summary>
public class DialogItemDTO
{
    public string CharacterSpriteName { get; set; }
    public string CharacterName { get; set; }
    public string DialogText { get; set; }
}
