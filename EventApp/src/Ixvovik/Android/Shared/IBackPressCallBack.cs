/*
 * Declares a back-press handler and a bool-returning OverrideBackPress query.
 */
namespace Ixvovik.Android.Shared;

interface IBackPressCallback
{
	void OnBackPressed();
	bool OverrideBackPress();
}
