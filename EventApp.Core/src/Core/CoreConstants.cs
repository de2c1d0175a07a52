/*
 * Shared fixed values: character caps for event titles and descriptions, mailto and tel link
 * prefixes, the newline string, and a dialogue response flip delay.
 */
namespace EventApp.Core;

public static class CoreConstants
{
    public const int EventTitleCharacterLimit = 120;
    public const int EventDescriptionCharacterLimit = 500;
    public const string MailToConstant = "mailto:";
    public const string TelConstant = "tel:";
    public const string NewLineConstant = "\n";
    public const int DialogueResponseScreenFlipDelay = 3;
}
