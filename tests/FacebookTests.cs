/*
 * Drives Facebook.Instance through the mock host. Each test restarts Host, logs in, feeds Java
 * replies through Host.FacebookReply, then checks the callbacks and the calls recorded in
 * AndroidJavaObject.Calls. Request ids count up from 0 after each restart, and the expected call
 * strings rely on that.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FacebookTests
{
  const string Plugin = "com.valbezo.facebook.FacebookPlugin.";

  /// <summary>
  /// Restarts the host so each test sees a fresh Facebook state. It adds permissions straight to
  /// the list, so calls that need them skip the permission request.
  /// </summary>
  static Facebook LoggedIn(params string[] permissions)
  {
    Host.Start();
    Facebook facebook = Facebook.Instance;
    facebook.Login();
    AndroidJavaObject.Answers[Plugin + "getAccessToken"] = "user-token";
    Host.Send("FacebookManager", "preLoginSucceeded");
    facebook.Permissions.AddRange(permissions);
    return facebook;
  }

  [Fact]
  public void SessionLogsInAndOut()
  {
    Facebook facebook = LoggedIn();
    AndroidJavaObject.Answers[Plugin + "isSessionValid"] = true;
    AndroidJavaObject.Answers[Plugin + "getExpirationDate"] = 3600;
    Assert.True(facebook.IsSessionValid());
    Assert.Equal(("user-token", 3600), (facebook.GetAccessToken(), facebook.GetExpirationDate()));
    facebook.Logout();
    // Keeps only the session calls, in order: initialize comes before login, then logout.
    Assert.Equal(new[] { Plugin + "initialize()", Plugin + "login()", Plugin + "logout()" },
      AndroidJavaObject.Calls.FindAll(c => c.EndsWith("in()") || c.EndsWith("out()") || c.EndsWith("initialize()")));
  }

  [Fact]
  public void GetPermissionsKeepsTheGrantedOnes()
  {
    Host.Start();
    // Not logged in, so no me/permissions request goes out.
    Facebook.Instance.GetPermissions(null);
    Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.Contains("me/permissions"));

    Facebook facebook = LoggedIn();
    bool done = false;
    facebook.GetPermissions(() => done = true);
    // Both 1 and "1" count as granted; 0 does not.
    Host.FacebookReply("me/permissions", "{\"data\":[{\"installed\":1,\"user_likes\":\"1\",\"email\":0}]}");
    Assert.True(done);
    Assert.Equal(new[] { "installed", "user_likes" }, facebook.Permissions);
  }

  [Fact]
  public void PostMessageAsksForPublishPermissionThenPosts()
  {
    Facebook facebook = LoggedIn();
    object posted = null;
    facebook.PostMessage("Hello", (error, result) => posted = result);
    // publish_stream is missing, so the permission request goes first with id 0, and the post
    // waits for its reply before going out with id 1.
    Assert.Contains(Plugin + "requestNewPublishPermissions([publish_stream], 0)", AndroidJavaObject.Calls);
    Host.FacebookReply("requestNewPublishPermissions", "{}");
    Assert.Contains(Plugin + "graphRequest(me/feed, POST, {\"message\":\"Hello\"}, 1)", AndroidJavaObject.Calls);
    Host.FacebookReply("me/feed", "{\"id\":\"post_1\"}");
    Assert.Equal("post_1", ((Dictionary<string, object>)posted)["id"]);
  }

  [Fact]
  public void ScoresAreReadAndPostedWithTheAppToken()
  {
    Facebook facebook = LoggedIn("publish_stream");
    List<object> answers = new List<object>();
    facebook.GetScores("42", (error, result) => answers.Add(((List<object>)((Dictionary<string, object>)result)["data"]).Count));
    Host.FacebookReply("42/scores", "{\"data\":[{\"score\":1500}]}");
    // Sent before any app token is held, so it answers false at once and sends nothing.
    facebook.PostScore("42", 1500, ok => answers.Add(ok));
    facebook.GetAppAccessToken("app", "secret", token => answers.Add(token));
    Host.FacebookReply("oauth/access_token", "access_token=app-token");
    facebook.PostScore("42", 1500, ok => answers.Add(ok));
    // With the token held, the score goes as text and the app token under both keys. Its request
    // id is 2, after the two earlier requests.
    Assert.Contains(Plugin + "graphRequest(42/scores, POST, {\"score\":\"1500\",\"app_access_token\":\"app-token\",\"access_token\":\"app-token\"}, 2)", AndroidJavaObject.Calls);
    Host.FacebookReply("42/scores", "true");
    // The 1 is the number of score entries read back; the last true is the posted score's answer.
    Assert.Equal(new object[] { 1, false, "app-token", true }, answers);
  }

  [Fact]
  public void LikesAreQueriedForEachPage()
  {
    Facebook facebook = LoggedIn("user_likes");
    bool? liked = null;
    facebook.RequestLikes(ok => liked = ok, "1", "2");
    Assert.Contains("page_id = \\u00271\\u0027 OR page_id = \\u00272\\u0027)", AndroidJavaObject.Calls.FindLast(c => c.Contains("fql")));
    Host.FacebookReply("fql", "{\"data\":[{\"page_id\":\"2\"}]}");
    Assert.True(liked);
    Assert.True(facebook.IsLiked("2"));
    Assert.False(facebook.IsLiked("1"));
  }

  [Fact]
  public void FriendsPicturesAreRegisteredBeforeTheAnswer()
  {
    Facebook facebook = LoggedIn();
    List<bool> answers = new List<bool>();
    facebook.GetFriendsInfos(answers.Add);
    Host.FacebookReply("me/friends", "{\"data\":[{\"id\":\"f1\"},{\"id\":\"f2\"}]}");
    Host.FacebookReply("f1/picture", "{\"data\":{\"url\":\"https://pictures.example/f1.jpg\"}}");
    // One picture is still pending, so the callback has not run yet.
    Assert.Empty(answers);
    Host.FacebookReply("f2/picture", "{\"data\":{\"url\":\"https://pictures.example/f2.jpg\"}}");
    Assert.Equal(new[] { true }, answers);
    Assert.Equal("https://pictures.example/f2.jpg", facebook.FriendsPictures["f2"]);
    Assert.Equal(2, facebook.FriendsPictures.Count);

    facebook.GetFriendsInfos(answers.Add);
    // A failed friends request answers false.
    Host.FacebookReply("me/friends", "timeout", "customRequestFailed");
    Assert.Equal(new[] { true, false }, answers);
  }

  [Fact]
  public void DialogsOpenWithTheirParameters()
  {
    Facebook facebook = LoggedIn("publish_stream");
    facebook.ShowDialog("apprequests", new Dictionary<string, object> { { "message", "Join" } });
    facebook.ShowPostMessageDialog();
    Assert.Contains(Plugin + "showDialog(apprequests, {\"message\":\"Join\"})", AndroidJavaObject.Calls);
    // ShowPostMessageDialog passes no parameters, which reach Java as null.
    Assert.Contains(Plugin + "showDialog(stream.publish, null)", AndroidJavaObject.Calls);
  }

  [Fact]
  public void PermissionChainAsksOnlyForWhatIsMissingAndReportsFailures()
  {
    Facebook facebook = LoggedIn();
    bool? liked = null;
    facebook.RequestLikes(ok => liked = ok, "1");
    // Only user_likes is missing, so only it is asked for, as a read permission.
    Assert.Contains(Plugin + "requestNewReadPermissions([user_likes], 0)", AndroidJavaObject.Calls);
    Host.FacebookReply("requestNewReadPermissions", "{}");
    Assert.True(facebook.IsPermissionAvailable("user_likes"));
    Assert.Contains(AndroidJavaObject.Calls, c => c.Contains("graphRequest(fql"));

    List<string> errors = new List<string>();
    facebook.PostMessage("Hello", (error, result) => errors.Add(error + " " + result));
    Host.FacebookReply("requestNewPublishPermissions", "denied", "customRequestFailed");
    // The denied publish request ends the chain: the callback gets the error and a null result,
    // and me/feed is never sent.
    Assert.Equal(new[] { "[Facebook][RequestNewPublishPermissions] failed. Error : denied " }, errors);
    Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.Contains("me/feed"));

    facebook.RequestLikes(ok => liked = ok, "1");
    // user_likes was granted earlier, so the second RequestLikes asks for nothing.
    Assert.Single(AndroidJavaObject.Calls.FindAll(c => c.Contains("requestNewReadPermissions")));
    // Disabled, a call that lacks its permission warns and sends nothing.
    Host.Start("com.valbezo.facebook=false");
    // With the plugin disabled neither callback runs, so errors still holds only its earlier
    // entry.
    Facebook.Instance.PostMessage("Hello", (error, result) => errors.Add(error));
    Facebook.Instance.RequestLikes(ok => errors.Add("likes"), "1");
    Assert.Single(errors);
  }
}
