namespace OneAtATime.Common.Enums
{
    /// <summary>
    /// The main tabs; a tab's title is its member name (MainPage parses it back).
    /// </summary>
    public enum AppTab
    {
        Home,
        Serve,
        Categories,
        Stories,
        Profile,
        Lifeplan,
        About,
        MemberInfo
    }
}
