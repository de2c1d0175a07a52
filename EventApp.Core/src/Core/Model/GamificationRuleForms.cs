/*
 * The two feed-posting rules of GamificationRule, with the same numbers 6 and 7, so a cast keeps
 * the meaning.
 */
namespace EventApp.Core.Model;

public enum GamificationRuleForms
{ 
    PostingFeedTextonly = 6,
    PostingFeedWithImage = 7,
 
}
