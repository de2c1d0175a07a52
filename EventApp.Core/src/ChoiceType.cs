/*
 * Kinds of answer a question takes: one picked option, or free text.
 */
namespace EventApp;

public enum ChoiceType
{
    SingleChoice,
    FreeText
}
