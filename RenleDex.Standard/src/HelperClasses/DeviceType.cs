namespace RenleDex.Standard.HelperClasses
{
    /// <summary>
    /// No explicit values: IPhone is 0, Web is 1 and AndroidFCM is 2, so reordering changes the
    /// numbers.
    /// </summary>
    public enum DeviceType
    {
        IPhone,
        Web,
        AndroidFCM,
        Android,
        // The spellings the event change sends as its device type.
        android,
        ANDROID
    }
}
