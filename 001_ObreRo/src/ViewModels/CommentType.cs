namespace ObreRo.ViewModels
{
    /// <summary>
    ///     Used for comment service typing
    /// </summary>
    public enum CommentType
    {
        /// <summary>
        /// Picks which comment service call to use.
        /// </summary>
        StoryComment,
        DiscussionComment,
        DiscussionReply,
    }
}
