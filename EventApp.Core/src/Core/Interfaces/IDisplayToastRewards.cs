/*
 * Contract for showing a toast about earned rewards.
 */
namespace EventApp.Core.Interfaces;

public interface IDisplayToastRewards
{
    void DisplayRewardsToast();
}
