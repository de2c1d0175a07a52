/*
 * Tests the feed of one joined event through the scripted phone: posting text or a photo, paging
 * in older posts, likes, comments, editing and deleting one's own items, and the recent-activity
 * list that another participant's actions fill. Every test first reaches a loaded feed through
 * OpenFeed, which chains JoinSummit, OpenMenu and Loaded; Post and TapLast are shared steps on top
 * of that. Screens are plain text, and rows are found as trimmed lines that start with "[index]".
 * One test switches to a second phone directory so that it can act as another participant.
 */
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// The activity feed of the seed's Harbour Summit 2030 (menu Activity Feed): its posts,
/// a new post, likes and comments.
/// </summary>
public class FeedTests : AppTest
{
    public FeedTests(StandInServer server) : base(server)
    {
    }

    /// <summary>
    /// Signs up, joins the Summit in Workshop B (skipping the dinner question, one interest) and
    /// opens Activity Feed from the menu; returns the feed once it has loaded.
    /// </summary>
    private string OpenFeed(string firstName = "Ada", string lastName = "Lovelace") => Loaded(OpenMenu(JoinSummit(firstName, lastName), "Activity Feed"));

    /// <summary>
    /// The feed once it has loaded. Its first load can race the restart of the chat that the screen
    /// itself asks for, and then shows no post: the user pulls the list down.
    /// </summary>
    private string Loaded(string screen)
    {
        // Gives up to five waits while the progress text is still shown; a feed still loading
        // after five is passed on as it is.
        for (int i = 0; i < 5 && screen.Contains("Please wait..."); i++)
        {
            screen = Phone.Run("wait");
        }
        // No list yet means the first load came back empty, and a pull-down on swipeRefresher asks
        // again.
        if (!screen.Contains("recyclerView1 (RecyclerView)"))
        {
            screen = Phone.Run("refresh swipeRefresher");
        }
        // One last wait if the refresh has not drawn the list either; the caller's asserts decide.
        return screen.Contains("recyclerView1 (RecyclerView)") ? screen : Phone.Run("wait");
    }

    [Fact]
    public void ANewPostIsRefusedEmptyAndThenListedFirst()
    {
        var screen = OpenFeed();
        Assert.StartsWith("== ActivityFeedActivity ==", screen);
        Assert.Contains("title (TextView): \"Activity feed\"", screen);
        // Both progress views must be gone, so the screen checked is the finished feed.
        Assert.DoesNotContain("progressPostLoading", screen);
        Assert.DoesNotContain("progressLoading", screen);

        Phone.Run("tap postLayout");
        // Submitting with neither text nor a photo is refused with a toast.
        screen = Phone.Run("tap tvSubmit");
        Assert.Contains("toast: Post either text or a photo", screen);

        Phone.Run("type etDescription Meet us at the harbour stand");
        Phone.Run("tap tvSubmit");
        screen = Phone.Run("wait 4");
        // Rows are the trimmed lines that begin with "["; the new post must be the first of them,
        // so the feed lists newest first.
        var rows = screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[")).ToList();
        Assert.Contains("| Ada Lovelace |", rows[0]);
        Assert.Contains("| Meet us at the harbour stand | 0 likes | 0 comments |", rows[0]);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void ScrollingToTheEndLoadsTheOlderPosts()
    {
        var screen = OpenFeed("Barbara", "Liskov");
        Assert.DoesNotContain("Coffee is ready in the foyer", screen);

        // Scrolling to the end requests the next page. If the older post is not drawn yet, one
        // wait follows.
        screen = Phone.Run("scroll recyclerView1");
        screen = screen.Contains("Coffee is ready") ? screen : Phone.Run("wait");
        // The older seeded post carries one like and one comment, so the singular counts are
        // checked too.
        Assert.Contains("| Coffee is ready in the foyer. See you at the first talk! | 1 like | 1 comment |", screen);

        // Back on the listing is the drawer screens' back: it opens the menu.
        Assert.Contains("recyclerView_menu (RecyclerView)", Phone.Run("back"));
    }

    [Fact]
    public void APostIsLikedAndCommentedAndItsDetailListsTheLikers()
    {
        OpenFeed("Grace", "Hopper");
        Post("Slides are online");

        // Index #0 is the first row, which is the post just made.
        var screen = Phone.Run("tap LikeIcon#0");
        Assert.Contains("| Slides are online | 1 like | 0 comments |", screen);

        Phone.Run("tap CommentIcon#0");
        // An empty comment is refused with a toast before anything is sent.
        screen = Phone.Run("tap submitButton");
        Assert.Contains("toast: Please write something", screen);
        Phone.Run("type commentEditText Thanks, Grace");
        Phone.Run("tap submitButton");
        screen = Phone.Run("wait 2");
        // The comment is sent, and the post opens with it.
        Assert.Contains("| Slides are online | 1 like | 1 comment |", screen);
        Assert.Contains("Description (TextView): \"Slides are online\"", screen);
        Assert.Contains("| Grace Hopper | Thanks, Grace |", screen);

        // Likes opens the list of likers: only the one liker, with a fresh time.
        screen = TapLast("Likes");
        Assert.Contains("LikeRecyclerView (RecyclerView): 1 rows", screen);
        Assert.Contains("| Grace Hopper | Just now", screen);
    }

    /// <summary>Posts the text from the feed; returns the feed once the post is listed.</summary>
    private string Post(string text)
    {
        Phone.Run("tap postLayout");
        Phone.Run("type etDescription " + text);
        Phone.Run("tap tvSubmit");
        return Phone.Run("wait 4");
    }

    /// <summary>Taps the last view with the id (the post's detail shows over the list's rows).</summary>
    private string TapLast(string id)
    {
        // Tries indexes from 30 down to 1 and takes the first one the phone knows. For example,
        // with three Likes views (#0 to #2), the taps on #30 to #3 answer "? no view" and #2 is
        // tapped. If none answers, the id is tapped without an index.
        for (int n = 30; n > 0; n--)
        {
            var screen = Phone.Run($"tap {id}#{n}");
            if (!screen.StartsWith("? no view"))
            {
                return screen;
            }
        }
        return Phone.Run("tap " + id);
    }

    [Fact]
    public void APostWithAPhotoFromTheDeviceOpensItsDetailAndThePhoto()
    {
        OpenFeed("Alan", "Turing");
        Phone.Run("tap postLayout");
        Phone.Run("tap tvAddIcon");
        // Item 1 of the dialog opens the device's image picker, which the next command answers
        // with a photo.
        var screen = Phone.Run("item dialog 1");
        Assert.Contains("[another app is open: android.intent.action.PICK]", screen);
        screen = Phone.Run("photo harbour");
        Assert.Matches("ivSelectedImage \\(ImageView\\): \\S+harbour", screen);
        Phone.Run("type etDescription Our stand");
        Phone.Run("tap tvSubmit");
        Phone.Run("wait 4");

        screen = Phone.Run("tap itemLayout#0");
        Assert.Contains("Description (TextView): \"Our stand\"", screen);
        Assert.Matches("imageView \\(ImageView\\): http://127.0.0.1:\\d+/files/feed/\\w+\\.jpeg", screen);
        // The detail's image is the last imageView, ahead of the row's own.
        screen = TapLast("imageView");
        Assert.StartsWith("== FeedImageDetailActivity ==", screen);
        Assert.Matches("GalleryImage \\(ImageView\\): http://127.0.0.1:\\d+/files/feed/\\w+\\.jpeg", screen);
    }

    [Fact]
    public void APhotoOnlyPostShowsNoOtherPostsText()
    {
        OpenFeed("Mary", "Jackson");
        Phone.Run("tap postLayout");
        Phone.Run("tap tvAddIcon");
        Phone.Run("item dialog 1");
        Phone.Run("photo harbour");
        Phone.Run("tap tvSubmit");
        // First throws if no [0] row is shown, which fails the test.
        var row = Phone.Run("wait 4").Split('\n').Select(l => l.Trim()).First(l => l.StartsWith("[0]"));
        // The text column may be empty, so .* takes whatever stands between the name and the time.
        Assert.Matches(@"Mary Jackson \|.* \| Just now \| 0 likes \|", row);
    }

    [Fact]
    public void OnesOwnPostIsEditedAndDeleted()
    {
        OpenFeed("Hedy", "Lamarr");
        Post("Our stand");
        // PostSign opens the menu of one's own post: item 0 edits it and item 1 deletes it.
        Phone.Run("tap PostSign#0");
        var screen = Phone.Run("item dialog 0");
        Assert.Contains("tvHeading (TextView): \"Edit post\"", screen);
        Phone.Run("type etDescription Our stand is B12");
        screen = Phone.Run("tap tvSubmit");
        var row = screen.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith("[0]"));
        Assert.Contains("| Hedy Lamarr |", row);
        Assert.Contains("| Our stand is B12 |", row);

        Phone.Run("tap PostSign#0");
        Phone.Run("item dialog 1");
        screen = Phone.Run("wait 2");
        Assert.DoesNotContain("Our stand is B12", screen);
    }

    [Fact]
    public void OnesOwnCommentIsEditedAndDeleted()
    {
        OpenFeed("Edsger", "Dijkstra");
        Post("Demo at three");
        Phone.Run("tap CommentIcon#0");
        Phone.Run("type commentEditText Come by");
        Phone.Run("tap submitButton");
        Phone.Run("wait 2");
        // postSign, in lower case, is the comment's menu in the detail, not the post's PostSign.
        Phone.Run("tap postSign#0");
        var screen = Phone.Run("item dialog 0");
        Assert.Contains("txtHeading (TextView): \"Edit comment\"", screen);
        Phone.Run("type commentEditText Come by at noon");
        Phone.Run("tap submitButton");
        Phone.Run("wait 2");
        // Goes back to the feed and opens the post again, so the edit is read from a new detail
        // screen.
        Phone.Run("back");
        screen = Phone.Run("tap itemLayout#0");
        Assert.Contains("| Edsger Dijkstra | Come by at noon |", screen);

        Phone.Run("tap postSign#0");
        Phone.Run("item dialog 1");
        screen = Phone.Run("wait 2");
        Assert.Contains("Comments (TextView): \"0 comments\"", screen);
        Assert.DoesNotContain("Come by at noon", screen);

        // The detail shown again after another screen keeps the comment deleted.
        Phone.Run("tap CommentIcon");
        screen = Phone.Run("back");
        Assert.Contains("Comments (TextView): \"0 comments\"", screen);
        Assert.DoesNotContain("Come by at noon", screen);
    }

    [Fact]
    public void AnotherParticipantsLikeAndCommentOnOnesPostShowInRecentActivity()
    {
        OpenFeed("Frances", "Allen");
        Post("Poster session at four");
        // One's own like is not recent activity.
        Phone.Run("tap LikeIcon#0");

        // A fresh temporary directory gives UsePhone a second device state, so the next sign-up is
        // another participant on the same server.
        var otherPhone = Directory.CreateTempSubdirectory("eventapp-device-").FullName;
        UsePhone(otherPhone);
        OpenFeed("John", "Backus");
        // The other participant likes and comments on row #0, the post made above.
        Phone.Run("tap LikeIcon#0");
        Phone.Run("tap CommentIcon#0");
        Phone.Run("type commentEditText See you there");
        Phone.Run("tap submitButton");
        Phone.Run("wait 2");

        var screen = Loaded(OpenMenu(StartAgain(), "Activity Feed"));
        // The directory is deleted before the asserts, so a failing assert still leaves no
        // directory behind.
        Directory.Delete(otherPhone, true);
        // Two likes: one's own and the other participant's.
        Assert.Contains("| Poster session at four | 2 likes | 1 comment |", screen);
        // The badge counts 2, the other participant's like and comment; one's own like is not
        // among them.
        Assert.Contains("txtCount (TextView): \"2\"", screen);
        screen = Phone.Run("tap txtNotification");
        Assert.Contains("TxtHeader (TextView): \"Recent activity\"", screen);
        Assert.Contains("recycleView (RecyclerView): 2 rows", screen);
        // The comment came after the like, so it is listed first.
        Assert.Contains("[0] JB | John Backus has commented | Just now", screen);
        Assert.Contains("[1] JB | John Backus has liked | Just now", screen);

        // A row opens the post with its comments.
        screen = Phone.Run("item recycleView 0");
        // Opening the post can take a moment to fetch its comments, hence one wait if the comment
        // is not shown yet.
        screen = screen.Contains("See you there") ? screen : Phone.Run("wait");
        Assert.Contains("| John Backus | See you there |", screen);
    }
}
