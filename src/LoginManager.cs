/*
 * Collects username and password from UI callbacks, requires both, then posts them as a form to
 * the auth service. On success it stores the returned user in GameManager and loads scene index 1.
 * Each input and each login attempt clears the error text. The loading screen is shown while the
 * request runs. EnterUsername and EnterPassword set the flags that Login checks, so they must run
 * first.
 */
using System;
using System.Collections;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using TMPro;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class LoginManager : MonoBehaviour
{
    private string _username = null;
    private string _password = null;

    [SerializeField] private GameObject loadingScreen = null;
    [SerializeField] private TextMeshProUGUI errorMessageText = null;

    void Awake() { }

    private bool hasEnteredUsername = false;
    private bool hasEnteredPassword = false;

    void Start()
    {
        loadingScreen.SetActive(false);
        _username = string.Empty;
        _password = string.Empty;
        hasEnteredPassword = false;
        hasEnteredUsername = false;
        errorMessageText.text = "";
    }

    public void EnterUsername(string username)
    {
        errorMessageText.text = "";

        // Only space characters are stripped for this check. The stored value keeps its original
        // spacing, so " bob " is saved as typed. A blank entry clears the flag but leaves the
        // previously stored value in place.
        if (!string.IsNullOrEmpty(username.Replace(" ", "")))
        {
            _username = username;
            hasEnteredUsername = true;
        }
        else
        {
            hasEnteredUsername = false;
        }
    }

    public void EnterPassword(string password)
    {
        errorMessageText.text = "";

        if (!string.IsNullOrEmpty(password.Replace(" ", "")))
        {
            _password = password;
            hasEnteredPassword = true;
        }
        else
        {
            hasEnteredPassword = false;
        }
    }

    public void Login()
    {
        errorMessageText.text = "";

        if (!hasEnteredUsername)
        {
            errorMessageText.text = "Please enter username";
            return;
        }

        if (!hasEnteredPassword)
        {
            errorMessageText.text = "Please enter password";
            return;
        }
        loadingScreen.SetActive(true);

        // Runs as a coroutine so the request spans frames without blocking.
        StartCoroutine(RequestLogin());
    }

    private IEnumerator RequestLogin()
    {
        WWWForm form = new WWWForm();
        form.AddField("username", _username);
        form.AddField("password", _password);

        string url = (Environment.GetEnvironmentVariable("AUTH_SERVICE") ?? "https://auth-service.example") + "/v1/auth/login";

        using UnityWebRequest webRequest = UnityWebRequest.Post(url, form);

        // Yielding the send operation suspends the coroutine until the request completes.
        yield return webRequest.SendWebRequest();
        if (webRequest.result == UnityWebRequest.Result.Success)
        {
            // GameManager.UserData later supplies the Id that JackpotManager sends as cashierId.
            UserData userData = JsonConvert.DeserializeObject<UserData>(webRequest.downloadHandler.text);
            GameManager.Id = userData.User.AgentId;
            GameManager.UserData = userData.User;

            loadingScreen.SetActive(false);

            SceneManager.LoadScene(1);
        }
        else if (webRequest.result == UnityWebRequest.Result.ConnectionError)
        {
            loadingScreen.SetActive(false);
            errorMessageText.text = "Connection error";
            Debug.Log("Communication failed");
        }
        else
        {
            loadingScreen.SetActive(false);
            // On other failures, the server's "message" field is shown when the body is JSON that
            // contains it. Otherwise any parse or lookup exception falls back to the raw response
            // body.
            try
            {
                JObject message = JObject.Parse(webRequest.downloadHandler.text);
                errorMessageText.text = message["message"].ToString();
            }
            catch
            {
                errorMessageText.text = webRequest.downloadHandler.text;
            }
        }
    }
}
