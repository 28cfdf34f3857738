/*
 * Bridges C# calls to S3 functions linked into the app natively, and turns native result calls
 * back into static C# events. The static methods pass credential fields, keys and paths to the
 * extern functions. The instance methods, on the component that MakeAlive finds or creates, take
 * each outcome and raise OnStatePosted, OnStateRestored or OnFilePosted with a success flag. The
 * two failure handlers for game state log the error text before raising.
 */
using System.Runtime.InteropServices;
using System;
using System.Xml.Serialization;
using UnityEngine;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;

public sealed class AmazonS3Binding : MonoBehaviour
{
    //To check whether a particular file is uploaded successfully or not
    public delegate void OnGameStatePostedToS3(bool success);
    public static event OnGameStatePostedToS3 OnStatePosted;

    public delegate void OnGameStateRestoredFromS3(bool success);
    public static event OnGameStateRestoredFromS3 OnStateRestored;

    public delegate void OnPostFileOnS3(string filePath, bool success);
    public static event OnPostFileOnS3 OnFilePosted;

    private static GameObject s_gameObject;
    private static AmazonS3Binding s_instance = null;

    /////////////////////////////////////////////////////
    // Bindings to call

    [DllImport("__Internal")]
    extern static private void _configureAmazonS3(string accessKey, string secretKey, string sessionToken, string bucketName, string gamestatePath);

    [DllImport("__Internal")]
    extern static private void _postGameStateOnS3(string playerKey);

    [DllImport("__Internal")]
    extern static private void _restoreGameStateFromS3(string playerKey);

    [DllImport("__Internal")]
    extern static private void _postFileonS3(string accessKey, string secretKey, string sessionToken, string bucketName, string keyName, string filePath);

    /////////////////////////////////////////////////////

    private void Awake()
    {
        // Keeps this component's object alive across scene loads, so the instance MakeAlive stored
        // stays valid after a scene change.
        DontDestroyOnLoad(this);
    }

    // Use this function when you need to create an AmazonS3Binding instance. 
    // This created instance is needed to use all the other functions.
    public static void MakeAlive()
    {
        // Later calls do nothing once an instance is stored. An existing component in the scene is
        // reused before a new GameObject is made, and in that case s_gameObject stays null.
        if (s_instance == null)
        {
            s_instance = FindObjectOfType(typeof(AmazonS3Binding)) as AmazonS3Binding;
            //If failed to find an instance, create a new one
            if (s_instance == null)
            {
                s_gameObject = new GameObject("AmazonS3Binding");
                s_instance = s_gameObject.AddComponent<AmazonS3Binding>();
            }
        }
    }

    ////////////////////////////////////////////////////////
    // Unity Native Objective C bindings for Amazon S3
    ///////////////////////////////////////////////////////
    public static void configureAmazonS3(S3CredentialsResponse credentials, string filePath)
    {
        // Copies the access key, secret key, session token and bucket name out of the response and
        // passes them with the given path in one native call.
        _configureAmazonS3(credentials.access_key, credentials.secret_key, credentials.session_token, credentials.bucket_name, filePath);
    }

    public static void postGameStateOnS3(string key)
    {
        _postGameStateOnS3(key);
    }

    public static void restoreGameStateFromS3(string key)
    {
        _restoreGameStateFromS3(key);
    }

    public static void postFileonS3(S3CredentialsResponse credentials, string keyName, string filePath)
    {
        // The object key is the credentials' save_path joined to keyName with a slash. For
        // example, save_path "saves" and keyName "a.dat" give "saves/a.dat".
        _postFileonS3(credentials.access_key, credentials.secret_key, credentials.session_token, credentials.bucket_name, credentials.save_path + "/" + keyName, filePath);
    }
	
    public static void OnFileUploadCompleted(IAsyncResult asyncResult)
    {

        try
        {
            var amazonS3Client = (AmazonS3Client)asyncResult.AsyncState;
        }
        catch (AmazonS3Exception amazonS3Exception)
        {
            Debug.Log(amazonS3Exception.ToString());
        }
        Debug.Log("OnFileUploadCompleted");
    }
	
    /// <summary>
    /// Each handler checks the event for null first, because raising an event with no subscribers
    /// would throw NullReferenceException. With no subscribers the result is dropped.
    /// </summary>
    public void OnGameStatePostSuccess()
    {
        if (OnStatePosted != null)
            OnStatePosted(true);
    }

    public void OnGameStatePostFailed(string error)
    {
        Debug.Log(error);
        if (OnStatePosted != null)
            OnStatePosted(false);
    }

    public void OnGameStateRestoreSuccess()
    {
        if (OnStateRestored != null)
            OnStateRestored(true);
    }

    public void OnGameStateRestoreFailed(string error)
    {
        Debug.Log(error);
        if (OnStateRestored != null)
            OnStateRestored(false);
    }

    /// <summary>
    /// This instance overload takes a file path, unlike the static one above, and reports success
    /// for that path through OnFilePosted.
    /// </summary>
    public void OnFileUploadCompleted(string filePath)
    {
        if (OnFilePosted != null)
            OnFilePosted(filePath, true);
    }

    public void OnFileUploadFailed(string filePath)
    {
        if (OnFilePosted != null)
            OnFilePosted(filePath, false);
    }

}
