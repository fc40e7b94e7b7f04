// Stands in for the app's mobile API server (not available here): opportunity discussions,
// stories with their images and comments, and flagging and blocking content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Comments;
using RalviRix.Mobile.Models.Content;
using RalviRix.Mobile.Models.Discussion;
using RalviRix.Mobile.Models.Stories;
using static ApiServer.Server;

namespace ApiServer
{
    static class SocialApi
    {
        public static void Map(WebApplication app, State s)
        {
            // Discussions are keyed by the opportunity (project) id.
            On(app, s, "GET", "v1/discussion/{pid:int}", Access.Member, c => WithOpp(c, o =>
            {
                var all = Visible(c, x => x.ProjectID == o.OpportunityId).ToList();
                int? last = c.S.LastRead.TryGetValue((o.OpportunityId, c.Me.UserId), out var read) ? read : null;
                return new DiscussionDTO
                {
                    Id = o.OpportunityId, Name = o.Name, AllowDiscussions = o.AllowDiscussions, CanManage = Leads(c, o), CommentsCount = all.Count,
                    PinnedCommentsCount = all.Count(x => x.IsPinned), LastReadCommentID = last,
                    NewCommentsCount = all.Count(x => x.CommentID > (last ?? 0) && x.UserID != c.Me.UserId),
                    LastDiscussionActivityTime = all.Max(x => (DateTime?)x.DateCreated)
                };
            }));
            On(app, s, "GET", "v1/discussion/{pid:int}/comments", Access.Member, c => WithOpp(c, o =>
            {
                if (Visible(c, x => x.ProjectID == o.OpportunityId).Select(x => x.CommentID).DefaultIfEmpty().Max() is var newest && newest > 0)
                    c.S.LastRead[(o.OpportunityId, c.Me.UserId)] = newest;
                return Page(Threads(c, o, x => true), c.QueryInt("page"), c.QueryInt("pageSize"));
            }));
            On(app, s, "GET", "v1/discussion/{pid:int}/comments/pinned", Access.Member, c => WithOpp(c, o => Threads(c, o, x => x.IsPinned).ToList()));
            On(app, s, "GET", "v1/discussion/{pid:int}/comments/new/{last:int}", Access.Member, c => WithOpp(c, o => Threads(c, o, x => x.CommentID > c.Id("last")).ToList()));
            On(app, s, "GET", "v1/discussion/{pid:int}/comments/{cid:int}", Access.Member, c => WithOpp(c, o =>
                Visible(c, x => x.ProjectID == o.OpportunityId && x.CommentID == c.Id("cid")).FirstOrDefault() is { } x ? Thread(c, x, Leads(c, o)) : null));
            On(app, s, "POST", "v1/discussion/{pid:int}/comments", Access.Member, c => WithOpp(c, o =>
            {
                var d = c.Read<AddCommentDTO>();
                var error = !o.AllowDiscussions ? "Discussions are turned off for this opportunity."
                    : !Leads(c, o) && c.S.Reg(o.OpportunityId, c.Me.UserId)?.Status != RegistrationStatus.Approved ? "Only approved participants can post in this discussion."
                    : BadMessage(d.Message)
                    ?? (d.ParentCommentId != null && !Visible(c, x => x.CommentID == d.ParentCommentId && x.ProjectID == o.OpportunityId && x.ParentId == null).Any()
                        ? "The comment you replied to no longer exists." : null);
                if (error != null)
                    return Result(false, error);
                var comment = Add(c, d.Message, o.OpportunityId, 0, d.ParentCommentId);
                var to = d.Notify ? c.S.Registrations.Where(r => r.OpportunityId == o.OpportunityId && r.Active).Select(r => r.UserId).Concat(o.LeaderIds)
                    : c.S.Comments.Where(x => x.CommentID == d.ParentCommentId).Select(x => x.UserID);
                Push(c, to, $"{c.Me.FirstName} in {o.Name}: {comment.Summary}");
                return Result(true);
            }));
            On(app, s, "DELETE", "v1/discussion/{pid:int}/comments/{cid:int}", Access.Member, c => WithOpp(c, o =>
                Active(c, x => x.ProjectID == o.OpportunityId && x.CommentID == c.Id("cid")) is not { } x ? null
                : !Leads(c, o) && x.UserID != c.Me.UserId ? Result(false, "You can remove only your own comments.")
                : Remove(c, x)));
            On(app, s, "PUT", "v1/discussion/{pid:int}/comments/{cid:int}/togglepin", Access.Member, c => WithOpp(c, o =>
            {
                if (Active(c, x => x.ProjectID == o.OpportunityId && x.CommentID == c.Id("cid")) is not { } x)
                    return null;
                if (!Leads(c, o) || x.ParentId != null)
                    return Result(false, "Only the opportunity's leaders can pin comments, and only top-level ones.");
                x.IsPinned = !x.IsPinned;
                return Result(true);
            }));
            On(app, s, "DELETE", "v1/discussion/{pid:int}", Access.Member, c => WithOpp(c, o =>
            {
                if (!Leads(c, o))
                    return Result(false, "Only the opportunity's leaders can delete its discussion.");
                c.S.Comments.Where(x => x.ProjectID == o.OpportunityId).ToList().ForEach(x => x.Active = false);
                foreach (var key in c.S.LastRead.Keys.Where(k => k.Project == o.OpportunityId).ToList())
                    c.S.LastRead.Remove(key);
                return Result(true);
            }));

            On(app, s, "GET", "v1/stories", Access.Anyone, c => Page(Stories(c).Where(x => c.QueryInt("projectId") is not int p || x.ProjectId == p)
                .Select(x => Story(c, x, false)), c.QueryInt("page"), c.QueryInt("pageSize")));
            On(app, s, "GET", "v1/stories/{id:int}", Access.Anyone, c => Stories(c).FirstOrDefault(x => x.StoryID == c.Id("id")) is { } x ? Story(c, x, true) : null);
            On(app, s, "POST", "v1/stories", Access.Member, c => Save(c, new StoryDTO { StoryID = c.S.NextId(), UserID = c.Me.UserId, DateCreated = DateTime.UtcNow }, true));
            On(app, s, "PUT", "v1/stories/{id:int}", Access.Member, c => c.S.Stories.FirstOrDefault(x => x.StoryID == c.Id("id")) is not { } x ? null
                : x.UserID != c.Me.UserId ? Fail(403, "You can edit only your own stories.") : Save(c, x, false));
            On(app, s, "POST", "v1/stories/uploadImage", Access.Member, c =>
            {
                if (!c.Me.AllowedContentPosting)
                    return Fail(403, "You are not allowed to post stories.");
                if (c.Form?.Files["photolist"] is not { Length: > 0 } file)
                    return Fail(400, "No image was uploaded.");
                var bytes = new MemoryStream();
                file.CopyTo(bytes);
                var media = c.S.AddMedia(file.FileName, bytes.ToArray());
                return new StoryImageDTO { MediaID = media.Id, Url = c.S.Url(media) };
            });
            On(app, s, "POST", "v1/stories/{id:int}/comments", Access.Member, c =>
            {
                if (Stories(c).FirstOrDefault(x => x.StoryID == c.Id("id")) is not { } story)
                    return null;
                var d = c.Read<AddCommentDTO>();
                var error = c.Me.AllowedContentPosting ? BadMessage(d.Message) : "You are not allowed to comment.";
                if (error != null)
                    return Result(false, error);
                var comment = Add(c, d.Message, 0, story.StoryID, null);
                Push(c, new[] { story.UserID ?? 0 }, $"{c.Me.FirstName} commented on \"{story.Title}\": {comment.Summary}");
                return Result(true);
            });
            On(app, s, "DELETE", "v1/stories/{id:int}/comments/{cid:int}", Access.Member, c =>
                Active(c, x => x.StoryID == c.Id("id") && x.CommentID == c.Id("cid")) is not { } x ? null
                : x.UserID != c.Me.UserId && c.S.Stories.FirstOrDefault(y => y.StoryID == x.StoryID)?.UserID != c.Me.UserId ? Result(false, "You can remove only your own comments.")
                : Remove(c, x));
            On(app, s, "DELETE", "v1/stories/{id:int}", Access.Member, c => c.S.Stories.FirstOrDefault(x => x.StoryID == c.Id("id")) is not { } x ? null
                : x.UserID != c.Me.UserId ? Result(false, "You can delete only your own stories.") : Result(c.S.Stories.Remove(x)));

            On(app, s, "POST", "v1/content/flag", Access.Member, c =>
            {
                var d = c.Read<ContentFlagDTO>();
                var exists = d.Type == FlaggedContentType.Story ? c.S.Stories.Any(x => x.StoryID == d.ContentID) : Active(c, x => x.CommentID == d.ContentID) != null;
                var error = !exists ? "This content no longer exists."
                    : string.IsNullOrWhiteSpace(d.Reason) ? "Please give a reason."
                    : d.Reason.Length > 500 ? "The reason can be at most 500 characters."
                    : !c.S.Flags.Add($"{c.Me.UserId}:{(int)d.Type}:{d.ContentID}") ? "You have already reported this." : null;
                if (error == null)
                    c.S.Send("email", c.S.Host.ContactEmail, $"{c.Me.Name} reported {d.Type} {d.ContentID}: {d.Reason}");
                return Result(error == null, error);
            });
            On(app, s, "POST", "v1/content/block", Access.Member, c =>
            {
                var d = c.Read<ContentBlockDTO>();
                var exists = d.Type switch
                {
                    BlockedContentType.Story => c.S.Stories.Any(x => x.StoryID == d.ContentID),
                    BlockedContentType.Comment => Active(c, x => x.CommentID == d.ContentID) != null,
                    BlockedContentType.User => c.S.Member(d.ContentID) != null && d.ContentID != c.Me.UserId,
                    _ => false
                };
                if (!exists)
                    return Result(false, d.ContentID == c.Me.UserId ? "You cannot block yourself." : "This content no longer exists.");
                c.Me.Blocks.Add($"{(int)d.Type}:{d.ContentID}");
                return Result(true);
            });
        }

        static object WithOpp(Call c, Func<Opportunity, object> answer) => c.S.Opp(c.Id("pid")) is { } o ? answer(o) : null;
        static bool Leads(Call c, Opportunity o) => c.Me != null && o.LeaderIds.Contains(c.Me.UserId);
        static CommentWithoutRepliesDTO Active(Call c, Func<CommentWithoutRepliesDTO, bool> where) => c.S.Comments.FirstOrDefault(x => x.Active && where(x));
        static string BadMessage(string message) => string.IsNullOrWhiteSpace(message) ? "Please write a message."
            : message.Length > 4000 ? "Your comment is too long" : null;

        /// <summary>Active comments the caller has not blocked (nor their authors).</summary>
        static IEnumerable<CommentWithoutRepliesDTO> Visible(Call c, Func<CommentWithoutRepliesDTO, bool> where) =>
            c.S.Comments.Where(x => x.Active && where(x) && !c.S.Hidden(c.Me, BlockedContentType.Comment, x.CommentID, x.UserID));

        /// <summary>Top-level comments of the discussion, newest first, each with its replies.</summary>
        static IEnumerable<CommentWithRepliesDTO> Threads(Call c, Opportunity o, Func<CommentWithoutRepliesDTO, bool> where) =>
            Visible(c, x => x.ProjectID == o.OpportunityId && x.ParentId == null && where(x)).OrderByDescending(x => x.CommentID).Select(x => Thread(c, x, Leads(c, o)));

        static CommentWithRepliesDTO Thread(Call c, CommentWithoutRepliesDTO x, bool manages)
        {
            var thread = View<CommentWithRepliesDTO>(c, x, manages);
            thread.Replies = Visible(c, r => r.ParentId == x.CommentID).OrderBy(r => r.CommentID).Select(r => View<CommentWithoutRepliesDTO>(c, r, manages)).ToList();
            return thread;
        }

        static T View<T>(Call c, CommentWithoutRepliesDTO x, bool manages) where T : CommentWithoutRepliesDTO
        {
            var v = State.Copy<T>(x);
            var author = c.S.Member(x.UserID);
            (v.FirstName, v.LastName, v.Email, v.ProfilePic, v.UserAvatarUrl) = (author?.FirstName ?? "Former", author?.LastName ?? "member", author?.Email, author?.PhotoUrl, author?.PhotoUrl);
            v.CanManage = manages || x.UserID == c.Me?.UserId;
            v.CanPin = manages && x.ProjectID != 0 && x.ParentId == null;
            return v;
        }

        static CommentWithoutRepliesDTO Add(Call c, string message, int projectId, int storyId, int? parentId)
        {
            var x = new CommentWithoutRepliesDTO
            {
                CommentID = c.S.NextId(), ProjectID = projectId, StoryID = storyId, ParentId = parentId, UserID = c.Me.UserId,
                Message = message.Trim(), DateCreated = DateTime.UtcNow, Active = true
            };
            c.S.Comments.Add(x);
            return x;
        }

        static SimpleApiResultDTO Remove(Call c, CommentWithoutRepliesDTO x)
        {
            foreach (var k in c.S.Comments.Where(k => k == x || k.ParentId == x.CommentID))
                k.Active = false;
            return Result(true);
        }

        /// <summary>Pushes to the devices of these members (a family member's to its account), not to the caller.</summary>
        static void Push(Call c, IEnumerable<int> userIds, string text)
        {
            foreach (var m in userIds.Select(c.S.Member).Where(m => m != null).Select(m => m.OwnerId is int owner ? c.S.Member(owner) : m)
                .Where(m => m != null && m != c.Me).Distinct().ToList())
                foreach (var device in m.Devices)
                    c.S.Send("push", device, text);
        }

        static IEnumerable<StoryDTO> Stories(Call c) =>
            c.S.Stories.Where(x => !c.S.Hidden(c.Me, BlockedContentType.Story, x.StoryID, x.UserID)).OrderByDescending(x => x.DateCreated);

        static StoryDTO Story(Call c, StoryDTO x, bool details)
        {
            var v = State.Copy<StoryDTO>(x);
            var author = c.S.Member(x.UserID ?? 0);
            var o = x.ProjectId is int p ? c.S.Opp(p) : null;
            var org = c.S.Organization(o?.OrganizationId ?? c.S.Host.OrganizationId);
            (v.Author, v.UserAvatarUrl, v.ProjectName, v.OrganizationId, v.OrganizationName) = (author?.Name, author?.PhotoUrl, o?.Name, org.OrganizationId, org.Name);
            v.CanManage = c.Me != null && x.UserID == c.Me.UserId;
            v.DefaultImage = x.Images.FirstOrDefault()?.Url;
            v.Url = c.S.BaseUrl + "share/stories/" + x.StoryID;
            v.Snippet = x.Message?.Length > 140 ? x.Message.Substring(0, 140) + "..." : x.Message;
            if (details)
            {
                v.Comments = Visible(c, k => k.StoryID == x.StoryID).OrderBy(k => k.CommentID).Select(k => View<CommentWithoutRepliesDTO>(c, k, v.CanManage)).ToList();
                v.SimilarStories = Stories(c).Where(y => y != x).OrderByDescending(y => y.ProjectId == x.ProjectId).Take(3).Select(y => Story(c, y, false)).ToList();
            }
            return v;
        }

        /// <summary>Creates or edits a story from the AddStoryDTO body; uploaded or existing images are named by MediaID.</summary>
        static object Save(Call c, StoryDTO x, bool isNew)
        {
            var d = c.Read<AddStoryDTO>();
            if (!c.Me.AllowedContentPosting)
                return Fail(403, "You are not allowed to post stories.");
            if (string.IsNullOrWhiteSpace(d.Title) || string.IsNullOrWhiteSpace(d.Message))
                return Fail(400, "A story needs a title and a message.");
            if (d.ProjectId > 0 && c.S.Opp(d.ProjectId.Value) == null)
                return Fail(400, "The story's opportunity does not exist.");
            var media = (d.Media ?? new List<StoryImageDTO>()).Where(m => m != null).Select(m => c.S.Media.FirstOrDefault(f => f.Id == m.MediaID)).ToList();
            if (media.Contains(null))
                return Fail(400, "An image of this story was not uploaded.");
            (x.Title, x.Message, x.Images) = (d.Title.Trim(), d.Message, media.Select(m => new StoryImageDTO { MediaID = m.Id, Url = c.S.Url(m) }).ToList());
            if (d.ProjectId != null)
                x.ProjectId = d.ProjectId == 0 ? null : d.ProjectId;
            if (isNew)
                c.S.Stories.Add(x);
            return Story(c, x, true);
        }
    }
}
