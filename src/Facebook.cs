/*
 * Wraps a platform Facebook driver behind a lazily created singleton that posts to the Graph API,
 * asks for read and publish permissions, and caches the user's permissions, friends' pictures and
 * page likes. Most public calls first read their FacebookPermissions attribute by reflection, let
 * ManagePermissions request any names not yet in the permission list, and only then send a Graph
 * request or open a dialog. Graph and permission requests are asynchronous: registerRequest stores
 * the callback under a new integer id and the driver is handed that id. Later, the FacebookManager
 * success and failure events call RequestSuccess or RequestFailed with the id to fetch the result
 * and run the callback once. When no driver could be chosen, _enabled is false and most
 * driver-facing calls only log a warning and return a default.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class Facebook
{
    /// <summary>
    /// Starts true and is cleared in the constructor when no driver was chosen. Nothing sets it
    /// back to true, and methods test it instead of testing _driver for null.
    /// </summary>
    private bool _enabled = true;
    /// <summary>
    /// User access token, refreshed from the driver whenever the manager raises its pre-login
    /// success event and emptied by Logout. GetPermissions does nothing while it is null or empty.
    /// </summary>
    private string _accessToken;
    /// <summary>
    /// Permission names treated as granted. It is filled from the me/permissions response and from
    /// successful requests made by ManagePermissions. GetMissingPermissions and
    /// IsPermissionAvailable match against it by exact string.
    /// </summary>
    private List<String> _permissions = new List<String>();
    /// <summary>
    /// App token parsed by GetAppAccessToken. PostScore reports false until it is set.
    /// </summary>
    private string _appAccessToken;

    /// <summary>
    /// Pending callbacks keyed by request id. registerRequest adds entries, and RequestSuccess or
    /// RequestFailed removes each one after running it.
    /// </summary>
    private Dictionary<int, Action<string, object>> _requestsCallback = new Dictionary<int, Action<string, object>>();
    /// <summary>
    /// Friend id mapped to picture URL, filled by RegisterFriendPicture.
    /// </summary>
    private Dictionary<string, string> _friendsPictures = new Dictionary<string, string>();
    /// <summary>
    /// Page ids the user is a fan of. Each RequestLikes run replaces it with a new list, and it is
    /// null until the first run, so IsLiked depends on RequestLikes having run.
    /// </summary>
    private List<string> _likes;
    /// <summary>
    /// Next id handed out by registerRequest. It starts at 0 and only grows, so it never produces
    /// the -1 sent for requests that have no callback.
    /// </summary>
    private int _requestId;
    /// <summary>
    /// Platform driver. It is null unless the plugin check in the constructor passed, and in that
    /// case _enabled is false.
    /// </summary>
    private FacebookDriver _driver;

    internal FacebookDriver Driver
    {
        get
        {
            return _driver;
        }
    }

    public Dictionary<string, string> FriendsPictures
    {
        get
        {
            return _friendsPictures;
        }
    }

    public List<String> Permissions
    {
        get
        {
            return _permissions;
        }
    }

    private static Facebook _instance;

    /// <summary>
    /// Manager component made by the constructor. It stays null when Facebook is disabled, because
    /// the GameObject is only built on the enabled path.
    /// </summary>
    public static FacebookManager gameObject
    {
        get
        {
            return _gameObject;
        }
    }

    /// <summary>
    /// Creates the single instance on first access. That first access runs the constructor, which
    /// builds the manager GameObject and starts driver initialization.
    /// </summary>
    public static Facebook Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Facebook();
            }
        
            return _instance;
        }
    }

    public bool IsEnabled()
    {
        return _enabled;
    }

    /// <summary>
    /// Facebook singleton constructor.
    /// </summary>
    private Facebook()
    {
        // Only this path creates the manager object and picks a driver. The Android driver is
        // chosen only when the platform bridge reports the plugin as enabled; otherwise _driver
        // stays null.
        if (_enabled)
        {
            GameObject facebookManager = new GameObject("FacebookManager");
            _gameObject = facebookManager.AddComponent<FacebookManager>();

            if (Valbezo.PlatformBridge.Instance.IsPluginEnabled("com.valbezo.facebook"))
            {
                _driver = new FacebookAndroid();
            }

            // Clears _enabled when no driver was chosen, so a missing plugin disables every call
            // below.
            _enabled &= _driver != null;
        }

        if (!_enabled)
        {
            Debug.Log("Facebook has been disabled or is not available on this platform.");
            _driver = null;
        }

        // Subscriptions are made whatever _enabled is, since the events are static. Each pre-login
        // success copies the driver's current token into _accessToken.
        FacebookManager.preLoginSucceededEvent += () =>
        {
            _accessToken = GetAccessToken();
        };
        // Every Graph and permission result arrives through these two handlers, which dispatch by
        // id into _requestsCallback.
        FacebookManager.customRequestReceivedEvent += RequestSuccess;
        FacebookManager.customRequestFailedEvent += RequestFailed;

        // Reached only with a driver present, so Initialize takes its driver branch when called
        // from here.
        if (_enabled)
        {
            Initialize();
        }
    }

    protected void Initialize()
    {
        if (_enabled)
        {
            _driver.Initialize();
        }
        else
        {
            Debug.LogWarning("[Facebook][Initialize] Could not find Facebook Driver or Facebook has been disabled.");
        }
    }

    public bool IsSessionValid()
    {
        // Stays false when disabled, so callers cannot tell a disabled instance from a logged-out
        // one.
        bool isSessionValid = false;

        if (_enabled)
        {
            isSessionValid = _driver.IsSessionValid();
        }
        else
        {
            Debug.LogWarning("[Facebook][IsSessionValid] Could not find Facebook Driver or Facebook has been disabled.");
        }

        return isSessionValid;
    }

    /// <summary>
    /// Asks the driver on each call rather than returning the cached _accessToken. Returns an empty
    /// string when disabled.
    /// </summary>
    public string GetAccessToken()
    {
        string accessToken = string.Empty;

        if (_enabled)
        {
            accessToken = _driver.GetAccessToken();
        }
        else
        {
            Debug.LogWarning("[Facebook][GetAccessToken] Could not find Facebook Driver or Facebook has been disabled.");
        }
		
        return accessToken;
    }

    public int GetExpirationDate()
    {
        // Returned unchanged when disabled. The unit is whatever the driver reports.
        int expirationDate = 0;
		
        if (_enabled)
        {
            expirationDate = _driver.GetExpirationDate();
        }
        else
        {
            Debug.LogWarning("[Facebook][GetAccessToken] Could not find Facebook Driver or Facebook has been disabled.");
        }
		
        return expirationDate;
    }


    public void Login()
    {
        if (_enabled)
        {
            _driver.Login();
        }
        else
        {
            Debug.LogWarning("[Facebook][Login] Could not find Facebook Driver or Facebook has been disabled.");
        }
    }

    public void Logout()
    {
        if (_enabled)
        {
            _driver.Logout();
            // Empties the cached token, so GetPermissions will not run again until a pre-login
            // success refreshes it. The _permissions list is left as it is.
            _accessToken = string.Empty;
        }
        else
        {
            Debug.LogWarning("[Facebook][Logout] Could not find Facebook Driver or Facebook has been disabled.");
        }
    }

    private static FacebookManager _gameObject = null;

    /// <summary>
    /// Shared path for every Graph call. It registers completionHandler under a new id, or sends -1
    /// when the handler is null so the result is read and dropped. The path, method, parameters and
    /// id then go to the driver. When disabled the handler is never called, so a caller waiting on
    /// it gets no answer.
    /// </summary>
    private void GraphRequest(string graphPath, string httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
    {
        Debug.Log("(Facebook) C# " + graphPath + " " + httpMethod);
        if (_enabled)
        {
            int requestID = -1;

            if (completionHandler != null)
            {
                requestID = registerRequest(completionHandler);
            }

            _driver.GraphRequest(graphPath, httpMethod, parameters, requestID);
        }
        else
        {
            Debug.LogWarning("[Facebook][GraphRequest] Could not find Facebook Driver or Facebook has been disabled.");
        }
    }

    [FacebookPermissions(requiredReadPermissions = new string[]{}, requiredPublishPermissions = new string[]{"publish_stream"})]
    public void PostMessage(string message, Action<string, object> completionHandler)
    {
        // The string must match this method's own name, because the attribute is found by
        // reflection on that name; a mismatch returns a different method's attribute or null.
        FacebookPermissions fbPermissions = GetFacebookPermissionsForAMethod("PostMessage");

        // The first delegate runs once every required permission is present. The second receives
        // the permission failure message and hands it to completionHandler as the error, with a
        // null result.
        ManagePermissions(fbPermissions.requiredReadPermissions, fbPermissions.requiredPublishPermissions,
                  delegate
                  {
                      Dictionary<string, object> parameters = new Dictionary<string, object>() {
                      	{"message", message}
            		  };
                      GraphRequest("me/feed", "POST", parameters, completionHandler);
                  },
                  delegate(string error)
                  {
            		  completionHandler(error, null);
                  });
    }
    
    [FacebookPermissions(requiredReadPermissions = new string[]{}, requiredPublishPermissions = new string[]{"publish_stream"})]
    public void PostMessageWithLink(string message, string link, string linkName, Action<string, object> completionHandler)
    {
        FacebookPermissions fbPermissions = GetFacebookPermissionsForAMethod("PostMessageWithLink");

        ManagePermissions(fbPermissions.requiredReadPermissions, fbPermissions.requiredPublishPermissions,
                  delegate
                  {
                      // The keys are Graph feed fields; link and name attach a titled link to the
                      // post.
                      Dictionary<string, object> parameters = new Dictionary<string, object>() {
                          {"message", message},
                          {"link", link},
                          {"name", linkName}
                      };
                      GraphRequest("me/feed", "POST", parameters, completionHandler);
                  },
                  delegate(string error)
                  {
            		  completionHandler(error, null);
                  });
    }
    
    [FacebookPermissions(requiredReadPermissions = new string[]{}, requiredPublishPermissions = new string[]{"publish_stream"})]
    public void PostMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler)
    {
        FacebookPermissions fbPermissions = GetFacebookPermissionsForAMethod("PostMessageWithLinkAndLinkToImage");

        ManagePermissions(fbPermissions.requiredReadPermissions, fbPermissions.requiredPublishPermissions,
                  delegate
                  {
                      // Adds picture and caption to the link post, so the preview image comes from
                      // linkToImage.
                      Dictionary<string, object> parameters = new Dictionary<string, object>() {
                          {"message", message},
                          {"link", link},
                          {"name", linkName},
                          {"picture", linkToImage},
                          {"caption", caption}
                      };
                      GraphRequest("me/feed", "POST", parameters, completionHandler);
                  },
                  delegate(string error)
                  {
            		  completionHandler(error, null);
                  });
    }

    [FacebookPermissions(requiredReadPermissions = new string[]{}, requiredPublishPermissions = new string[]{"publish_stream"})]
    public void PostImage(byte[] image, string message, Action<string, object> completionHandler)
    {
        FacebookPermissions fbPermissions = GetFacebookPermissionsForAMethod("PostImage");

        ManagePermissions(fbPermissions.requiredReadPermissions, fbPermissions.requiredPublishPermissions, 
                  delegate
                  {
                      // The raw bytes go in as the picture parameter. image must be non-null,
                      // because its Length is logged below.
                      Dictionary<string, object> parameters = new Dictionary<string, object>() {
            		        { "picture", image },
            		        { "message", message }
                      };
                      Debug.Log("Image is " + image.Length + " bytes");
                      GraphRequest("me/photos", "POST", parameters, completionHandler);
                  },
                  delegate(string error)
                  {
            		  completionHandler(error, null);
                  });
    }

    [FacebookPermissions(requiredReadPermissions = new string[]{}, requiredPublishPermissions = new string[]{"publish_stream"})]
    public void PostImageToAlbum(byte[] image, string caption, string albumId, Action<string, object> completionHandler)
    {
        FacebookPermissions fbPermissions = GetFacebookPermissionsForAMethod("PostImageToAlbum");

        ManagePermissions(fbPermissions.requiredReadPermissions, fbPermissions.requiredPublishPermissions, 
                  delegate
                  {
                      Dictionary<string, object> parameters = new Dictionary<string, object>() {
            		        { "picture", image },
           			        { "message", caption }
                      };
                      // albumId is used as the whole Graph path, with no edge appended.
                      GraphRequest(albumId, "POST", parameters, completionHandler);
                  },
                  delegate(string error)
                  {
            		  completionHandler(error, null);
                  });
    }
    
    [FacebookPermissions(requiredReadPermissions = new string[]{}, requiredPublishPermissions = new string[]{"publish_stream"})]
    public void UnlockAchievement(string achievementNumber, Action<string, object> completionHandler)
    {
        FacebookPermissions fbPermissions = GetFacebookPermissionsForAMethod("UnlockAchievement");
        ManagePermissions(fbPermissions.requiredReadPermissions, fbPermissions.requiredPublishPermissions, 
                  delegate
                  {
                      // Sends the user token explicitly. achievementNumber is spliced into a fixed
                      // URL, so "7" gives a page name ending in achievement_7.html.
                      Dictionary<string, object> parameters = new Dictionary<string, object>() {
                          { "access_token", GetAccessToken() },
                          { "achievement", "http://server.example/achievements/achievement_"+achievementNumber+".html"}
                      };
                      GraphRequest("me/achievements", "POST", parameters, completionHandler);
                  },
                  delegate(string error)
                  {
                      completionHandler(error, null);
                  });
    }

    public void GetFriends(Action<string, object> completionHandler)
    {
        // No permission check and no parameters. The parsed response carries the data list that
        // GetFriendsInfos reads.
        GraphRequest("me/friends", "GET", null, completionHandler);
    }

    [FacebookPermissions(requiredReadPermissions = new string[]{}, requiredPublishPermissions = new string[]{})]
    public void UserInfos(string userId, Action<string, object> onComplete)
    {
        // The attribute lists no permissions, so ManagePermissions calls straight through to the
        // request.
        FacebookPermissions fbPermissions = GetFacebookPermissionsForAMethod("UserInfos");

        ManagePermissions(fbPermissions.requiredReadPermissions, fbPermissions.requiredPublishPermissions,
                  delegate
                  {
            		  GraphRequest(userId, "GET", null, onComplete);
                  },
                  delegate(string error)
                  {
                      onComplete(error, null);
                  });
    }

    /// <summary>
    /// Exchanges appId and appSecret for an app token using the client_credentials grant. The token
    /// is stored in _appAccessToken and passed to completionHandler. When the response is not of
    /// the expected form, completionHandler gets null and the stored token is left unchanged.
    /// </summary>
    public void GetAppAccessToken(string appId, string appSecret, Action<string> completionHandler)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"client_id", appId},
            {"client_secret", appSecret},
            {"grant_type", "client_credentials"}
        };

        GraphRequest("oauth/access_token", "GET", parameters, delegate(string error, object obj) {
            // This response is plain text rather than JSON, so RequestSuccess passes the string
            // through as it is. For example, "access_token=XYZ" yields "XYZ". A failed request
            // delivers a null object and so reaches the null branch.
            if (obj is string)
            {
                string result = obj as string;

                if (result.StartsWith("access_token="))
                {
                    _appAccessToken = result.Replace("access_token=", string.Empty);
                    completionHandler(_appAccessToken);
                }
                else
                {
                    completionHandler(null);
                }
            }
            else
            {
                completionHandler(null);
            }

        });
    }

    [FacebookPermissions(requiredReadPermissions = new string[]{}, requiredPublishPermissions = new string[]{"publish_stream"})]
    public void PostScore(string userId, int score, Action<bool> completionHandler)
    {
        FacebookPermissions fbPermissions = GetFacebookPermissionsForAMethod("PostScore");
        ManagePermissions(fbPermissions.requiredReadPermissions, fbPermissions.requiredPublishPermissions,
                  delegate
                  {
                      // These checks run only after permissions are granted. Without an app token
                      // from GetAppAccessToken, or without a userId, the handler gets false and no
                      // request is sent.
                      if (_appAccessToken == null)
                      {
                          Debug.Log("you must first retrieve the app access token before posting a score");
                          completionHandler(false);
                          return;
                      }
                      
                      if (userId == null)
                      {
                          Debug.Log("a valid userId is required to post a score");
                          completionHandler(false);
                          return;
                      }

                      // For example, userId "123" posts to "123/scores".
                      string graphPath = userId + "/scores";
            
                      // The score is sent as text, and the app token fills both token parameters.
                      Dictionary<string, object> parameters = new Dictionary<string, object>() {
                          {"score", score.ToString()},
                          {"app_access_token", _appAccessToken},
                          {"access_token", _appAccessToken}
                      };
            
                      GraphRequest(graphPath, "POST", parameters, delegate(string error, object obj) {
                          // Succeeds only when the body parsed to a JSON boolean. Any error or
                          // other shape reports false.
                          if (error == null && obj is bool)
                          {
                              completionHandler((bool)obj);
                          }
                          else
                          {
                              completionHandler(false);
                          }
                      });
                  },
                  delegate(string error)
                  {
            		  Debug.LogWarning("[PostScore]" + error);
            		  completionHandler(false);
                  });
    }

    [FacebookPermissions(requiredReadPermissions = new string[]{}, requiredPublishPermissions = new string[]{})]
    public void GetScores(string userId, Action<string, object> onComplete)
    {
        FacebookPermissions fbPermissions = GetFacebookPermissionsForAMethod("GetScores");

        // Built before the permission check, so a null userId becomes the path "/scores".
        string graphPath = userId + "/scores";

        ManagePermissions(fbPermissions.requiredReadPermissions, fbPermissions.requiredPublishPermissions, 
                  delegate
                  {
                      GraphRequest(graphPath, "GET", null, onComplete);
                  },
                  delegate(string error)
                  {
            		  onComplete(error, null);
                  });
    }
    
    private void RegisterFriendPicture(string id, Action<bool> completionHandler)
    {
        // Asks for picture metadata at 342 by 342 with redirect=false, so the response is JSON
        // describing the picture rather than the image itself.
        GraphRequest(id + "/picture?width=342&height=342&redirect=false", "GET", null, delegate(string error, object result) {
            if (error != null)
            {
                Debug.LogWarning("[Facebook][RegisterFriendPicture] RegisterFriendPicture failed. Error : " + error);
            }

            // Expects the shape {"data":{"url":...}} and stores that URL under the friend id. Any
            // other result leaves the map untouched.
            if (result != null && result.GetType() == typeof(Dictionary<string, object>))
            {
                Dictionary<string, object> dict = (Dictionary<string, object>)((Dictionary<string, object>)result)["data"];
                string url = dict["url"].ToString();

                _friendsPictures.Add(id, url);
            }
            // Reports true whether or not a picture was stored, so GetFriendsInfos counts every
            // friend as finished even on failure.
            completionHandler(true);
        });
    }
    
    /// <summary>
    /// Registers every friend's picture, then calls completionHandler once with true; false when
    /// the friends request itself failed.
    /// </summary>
    public void GetFriendsInfos(Action<bool> completionHandler)
    {
        GetFriends(delegate(string error, object result) {
            // Both a request error and a result that is not a JSON object end the whole operation
            // with false.
            if (error != null || !(result is Dictionary<string, object>))
            {
                Debug.LogWarning("[Facebook][GetFriendsInfos] GetFriends failed. Error : " + error);
                completionHandler(false);
                return;
            }

            // data is expected to be a list of friend objects, each carrying an id.
            List<object> friends = (List<object>)((Dictionary<string, object>)result)["data"];
            // Countdown shared by all picture callbacks. With three friends it goes 3, 2, 1, 0,
            // and completionHandler fires on the last response whatever order they arrive in.
            int picturesPending = friends.Count;
            // With no friends no picture callback would ever run, so completion is reported here
            // instead.
            if (picturesPending == 0)
            {
                completionHandler(true);
            }

            foreach (object friend in friends)
            {
                RegisterFriendPicture(((Dictionary<string, object>)friend)["id"].ToString(), delegate(bool done) {
                    if (--picturesPending == 0)
                    {
                        completionHandler(true);
                    }
                });
            }
        });
    }
    
    [FacebookPermissions(requiredReadPermissions = new string[]{"user_likes"}, requiredPublishPermissions = new string[]{})]
    public void RequestLikes(Action<bool> completionHandler, params string[] ids)
    {
        Debug.Log("[Facebook]  RequestLikes " + ids);
        
        FacebookPermissions fbPermissions = GetFacebookPermissionsForAMethod("RequestLikes");
        
        ManagePermissions(fbPermissions.requiredReadPermissions, fbPermissions.requiredPublishPermissions,
                 delegate
                 {
                // Replaced before the query is sent, so IsLiked reports nothing as liked until the
                // response arrives.
                _likes = new List<string>();
                // Builds an FQL query over the given ids. For example, "11" and "22" give "... AND
                // (page_id = '11' OR page_id = '22')"; with no ids the parentheses are left empty.
                string querry = "SELECT page_id FROM page_fan WHERE uid= me() AND (";

                for (int i = 0; i < ids.Length; i++)
                {
                    if (i != 0)
                    {
                        querry += " OR ";
                    }

                    querry += "page_id = '"+ids[i]+"'";
                }
                    
                querry += ")";
                        
                
                GraphRequest("fql", "GET", new Dictionary<string, object>() { {"q", querry} }, 
                         delegate(string error, object obj)
                         {
                             // Each row in data adds its page_id and the handler gets true. An
                             // error, or a missing data list, falls through to false.
                             if (error == null && obj is IDictionary<string, object>)
                             {
                                 IList<object> data = (obj as IDictionary<string, object>)["data"] as IList<object>;
                                        
                                 if (data != null)
                                 {
                                     foreach (object item in data)
                                     {
                                         string pageId = (item as IDictionary<string, object>)["page_id"].ToString();
                                         _likes.Add(pageId);
                                     }
                                            
                                     completionHandler(true);
                                     return;
                                 }
                             }
                             else
                             {
                                 Debug.LogWarning("[Facebook][RequestLikes] Like request failed. Error : " + error);
                             }
                                    
                             completionHandler(false);
                         });
                    },
                    delegate(string error)
                    {
            			Debug.LogWarning("[RequestLikes]" + error);
            			completionHandler(false);
                    });
    }

    public bool IsLiked(string pageId)
    {
        // Reads the list left by the latest RequestLikes run.
        return _likes.Contains(pageId);
    }



    [FacebookPermissions(requiredReadPermissions = new string[]{}, requiredPublishPermissions = new string[]{"publish_stream"})]
    public void ShowDialog(string dialogType, Dictionary<string, object> parameters)
    {
        // Checks _enabled before asking for permissions, so a disabled instance never requests
        // them. Failures are only logged, since the method has no callback.
        if (_enabled)
        {
            FacebookPermissions fbPermissions = GetFacebookPermissionsForAMethod("ShowDialog");
            
            ManagePermissions(fbPermissions.requiredReadPermissions, fbPermissions.requiredPublishPermissions,
                      delegate
                      {
                _driver.ShowDialog(dialogType, parameters);
                      },
                      delegate(string error)
                      {
            	          Debug.LogWarning("[ShowDialog]" + error);
                      });
        }
        else
        {
            Debug.LogWarning("[Facebook] Could not find Facebook Driver or Facebook has been disabled.");
        }
    }

    [FacebookPermissions(requiredReadPermissions = new string[]{}, requiredPublishPermissions = new string[]{"publish_stream"})]
    public void ShowPostMessageDialog()
    {
        if (_enabled)
        {
            FacebookPermissions fbPermissions = GetFacebookPermissionsForAMethod("ShowPostMessageDialog");

            ManagePermissions(fbPermissions.requiredReadPermissions, fbPermissions.requiredPublishPermissions,
                      delegate
                      {
                          // Opens the stream.publish dialog with no preset fields.
                          _driver.ShowDialog("stream.publish", null);
                      },
                      delegate(string error)
                      {
            	          Debug.LogWarning("[ShowPostMessageDialog]" + error);
                      });
        }
        else
        {
            Debug.LogWarning("[Facebook] Could not find Facebook Driver or Facebook has been disabled.");
        }
    }
    
    [FacebookPermissions(requiredReadPermissions = new string[]{}, requiredPublishPermissions = new string[]{"publish_stream"})]
    public void ShowPostMessageDialogWithOptions(string link, string linkName, string linkToImage, string caption)
    {
        if (_enabled)
        {
            FacebookPermissions fbPermissions = GetFacebookPermissionsForAMethod("ShowPostMessageDialogWithOptions");
            
            ManagePermissions(fbPermissions.requiredReadPermissions, fbPermissions.requiredPublishPermissions,
                      delegate
                      {
                          // The same link fields used by the feed posts, here prefilled into the
                          // dialog.
                          Dictionary<string, object> parameters = new Dictionary<string, object>() {
                              { "link", link },
                              { "name", linkName },
                              { "picture", linkToImage },
                              { "caption", caption }
                          };
                _driver.ShowDialog("stream.publish", parameters);
                      },	             
                      delegate(string error)
                      {
            	          Debug.LogWarning("[ShowPostMessageDialogWithOptions]" + error);
                      });
        }
        else
        {
            Debug.LogWarning("[Facebook][ShowPostMessageDialogWithOptions] Could not find Facebook Driver or Facebook has been disabled.");
        }
    }

    /// <summary>
    /// Called when the driver reports request id done. The raw result is read from the driver and
    /// parsed with MiniJSON before the callback sees it; text that is not JSON, such as
    /// "access_token=abc", is passed on as it is. The callback is removed after it runs, so
    /// each id fires at most once. An id with no registered callback, including -1, is ignored
    /// after its result is read.
    /// </summary>
    public void RequestSuccess(int id)
    {
        // The result is read from the driver before the id is checked, so it is fetched even for
        // ids nobody waits on.
        string result = _driver.GetRequestResult(id);
        if (_requestsCallback.ContainsKey(id))
        {
            _requestsCallback[id].Invoke(null, Json.Deserialize(result) ?? result);
            _requestsCallback.Remove(id);
        }
    }
    
    public void RequestFailed(int id)
    {
        // The driver's text for a failed id becomes the error string and the result is null. Like
        // RequestSuccess, it runs each callback at most once.
        string error = _driver.GetRequestResult(id);
        if (_requestsCallback.ContainsKey(id))
        {
            _requestsCallback[id].Invoke(error, null);
            _requestsCallback.Remove(id);
        }
    }
    
    private int registerRequest(Action<string, object> completionHandler)
    {
        // Post-increment, so the first call returns 0 and the next returns 1. The indexer
        // assignment overwrites an existing entry instead of throwing.
        int result = _requestId;
        
        _requestId ++;
        
        _requestsCallback[result] = completionHandler;
        
        return result;
    }

    /// <summary>
    /// Fetches me/permissions with the user token and adds the granted names to _permissions.
    /// Without a cached token it logs and returns without calling completionHandler.
    /// </summary>
    public void GetPermissions(Action completionHandler)
    {
        if (_accessToken == null || _accessToken == String.Empty)
        {
            Debug.Log("[Facebook][GetPermissions] You must retrieve the user access token before getting permissions");
            return;
        }

        string graphPath = "me/permissions";

        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            {"access_token", GetAccessToken()}
        };

        GraphRequest(graphPath, "GET", parameters, delegate(string error, object result) {
            // completionHandler runs after the list is updated, and it runs even when the request
            // failed.
            PermissionsCompletionHandler(error, result);

            if (completionHandler != null)
            {
                completionHandler();
            }
        });
    }
    
    /// <summary>
    /// Errors are only logged and leave _permissions unchanged.
    /// </summary>
    private void PermissionsCompletionHandler(string error, object result)
    {
        if (error != null)
        {
            Debug.LogError(error);
        }
        else if (result != null && result.GetType() == typeof(Dictionary<string, object>))
        {
            // data is expected to be a list of objects mapping permission names to flags. A name
            // is added only when its value's text is "1", so {"email":1,"user_likes":0} adds only
            // email. Names are appended without removing earlier entries.
            List<object> listPermissions = (List<object>)((Dictionary<string, object>)result)["data"];
            if (listPermissions != null)
            {
                foreach (object perms in listPermissions)
                {
                    if (perms.GetType() == typeof(Dictionary<string, object>))
                    {
                        foreach (KeyValuePair<string, object> permEntry in (Dictionary<string, object>)perms)
                        {
                            if ("1".Equals(permEntry.Value.ToString()))
                            {
                                _permissions.Add(permEntry.Key);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Requests missing read permissions first, then missing publish permissions, then calls
    /// completionHandler. With nothing missing, it calls completionHandler at once and in the same
    /// call. The first failure stops the chain and passes errorHandler a tagged message. When
    /// disabled, the request helpers return without calling back, so neither handler runs.
    /// </summary>
    private void ManagePermissions(string[] requiredReadPermissions, string[] requiredPublishPermissions,
                   Action completionHandler, Action<string> errorHandler)
    {
        // Computed once before any request. The success branches add these same arrays to
        // _permissions without reading the response, so later calls treat the names as granted.
        string[] missingReadPermissions = GetMissingPermissions(requiredReadPermissions);
        string[] missingPublishPermissions = GetMissingPermissions(requiredPublishPermissions);

        if (missingReadPermissions.Length > 0)
        {
            RequestNewReadPermissions(missingReadPermissions, 
                              delegate(string error, object obj)
                              {
                                  if (error == null)
                                  {
                                  	  for (int i = 0; i < missingReadPermissions.Length; ++i)
                                      {
                                          _permissions.Add(missingReadPermissions[i]);
                                      }

                                      // The publish request starts only after the read request
                                      // reports success, so the two dialogs never overlap.
                                      if (missingPublishPermissions.Length > 0)
                                      {
                                          RequestNewPublishPermissions(missingPublishPermissions, 
                                                               delegate(string error2, object obj2)
                                                               {
                                              					   if (error2 == null)
                                              					   {
                                                				           for (int j = 0; j < missingPublishPermissions.Length; ++j)
                                                				           {
                                                				               _permissions.Add(missingPublishPermissions[j]);
                                                				           }

                                                				           completionHandler();
                                              					   }
                                              					   else
                                              					   {
                                                				           errorHandler("[Facebook][RequestNewPublishPermissions] failed. Error : " + error2);
                                              					   }
                                                               });
                                      }
                                      else
                                      {
                                          completionHandler();
                                      }
                                  }
                                  else
                                  {
                                      // A read failure skips the publish request entirely.
                                      errorHandler("[Facebook][RequestNewReadPermissions] failed. Error : " + error);
                                  }
                              });
        }
        else if (missingPublishPermissions.Length > 0)
        {
            RequestNewPublishPermissions(missingPublishPermissions, 
                                 delegate(string error, object obj)
                                 {
                                 	if (error == null)
                                 	{
                                         for (int j = 0; j < missingPublishPermissions.Length; ++j)
                                         {
                                             _permissions.Add(missingPublishPermissions[j]);
                                         }
                                         
                                         completionHandler();
                                 	}
                                 	else
                                 	{
                                         errorHandler("[Facebook][RequestNewPublishPermissions] failed. Error : " + error);
                                 	}
                                 });
        }
        else
        {
            completionHandler();
        }
    }
    
    private string[] GetMissingPermissions(string[] requiredPermissions)
    {
        // For example, required {"publish_stream"} against a list holding only "email" returns
        // {"publish_stream"}. An empty required array returns an empty array.
        List<string> missingPermissions = new List<string>();
        
        foreach (string perm in requiredPermissions)
        {
            if (!Permissions.Contains(perm))
            {
                missingPermissions.Add(perm);
            }
        }
        
        return missingPermissions.ToArray();
    }
    
    private FacebookPermissions GetFacebookPermissionsForAMethod(string methodName)
    {
        // GetMethod finds only public methods by name, and GetCustomAttribute returns null when
        // the method has no FacebookPermissions attribute.
        System.Reflection.MethodInfo methodInfo = typeof(Facebook).GetMethod(methodName);
        System.Attribute attribute = System.Attribute.GetCustomAttribute(methodInfo, typeof(FacebookPermissions));
        return (FacebookPermissions)attribute;
    }

    /// <summary>
    /// Registers the callback and asks the driver for extra read permissions. The answer comes back
    /// through RequestSuccess or RequestFailed with the same id, just as for Graph calls.
    /// </summary>
    private void RequestNewReadPermissions(string[] requiredPermissions, Action<string, object> completionHandler)
    {
        if (!_enabled)
        {
            Debug.LogWarning("[Facebook][RequestNewReadPermissions] Could not find Facebook Driver or Facebook has been disabled.");
            return;
        }
        int requestID = -1;
        if (completionHandler != null)
        {
            requestID = registerRequest(completionHandler);
        }
        _driver.RequestNewReadPermissions(requiredPermissions, requestID);
    }
    
    /// <summary>
    /// Same as the read variant but for publish permissions, and it reports through the same
    /// id-based callbacks.
    /// </summary>
    private void RequestNewPublishPermissions(string[] requiredPermissions, Action<string, object> completionHandler)
    {
        if (!_enabled)
        {
            Debug.LogWarning("[Facebook][RequestNewPublishPermissions] Could not find Facebook Driver or Facebook has been disabled.");
            return;
        }
        int requestID = -1;
        if (completionHandler != null)
        {
            requestID = registerRequest(completionHandler);
        }
        _driver.RequestNewPublishPermissions(requiredPermissions, requestID);
    }

    public bool IsPermissionAvailable(string perm)
    {
        // Reads only the local list, which may include names added optimistically by
        // ManagePermissions.
        return _permissions.Contains(perm);
    }
}
