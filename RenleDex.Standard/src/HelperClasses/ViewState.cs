/*
 * Declares four byte enums. In ViewState, UnSelected and Disabled are aliases equal to Default (0)
 * and Freezed (2). The ModuleType here is a separate type from the ModuleType in the chat model
 * namespace.
 */
namespace RenleDex.Standard.HelperClasses
{
  public enum ViewState: byte
  {
    Default,
    Selected,
    Freezed,
    UnFreezed,
    // The names the dialogue options give the same states.
    UnSelected = Default,
    Disabled = Freezed
  }

  public enum ModuleType: byte
  {
    Information,
    Program,
    Dialogue
  }

  public enum SurveyItemPosition: byte
  {
    First,
    Middle,
    Last,
    OnlyItem
  }

  public enum ItemsStatus: byte
  {
    NothingExist,
    OnlyTopLevelItemsExist,
    OnlyFoldersExist,
    FolderAndItemsExist
  }
}
