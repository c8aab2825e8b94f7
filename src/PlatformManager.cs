/*
 * Runs the Oculus platform startup chain once per session: initialize the core, check entitlement,
 * then fetch the logged-in user and store its IDs. Each step starts the next one from its
 * completion callback, so the IDs keep their defaults if any step fails.
 */
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;

public class PlatformManager : MonoBehaviour
{
    /// <summary>
    /// Zero and empty until GetLoggedInUserCallback succeeds.
    /// </summary>
    public static ulong myID = 0;
    public static string myOculusID = "";

    static PlatformManager instance = null;

    void Awake()
    {
        // A second instance, e.g. from loading the scene again, destroys itself so the chain runs
        // only once.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        Core.AsyncInitialize().OnComplete(InitCallback);
    }

    void InitCallback(Message<PlatformInitialize> msg)
    {
        if (msg.IsError)
        {
            var err = msg.GetError();
            UnityEngine.Debug.LogError("Core Initialize failed. (" + err.Code + "): " + err.Message);
            return;
        }
        Entitlements.IsUserEntitledToApplication().OnComplete(EntitlementCallback);
    }

    void EntitlementCallback(Message msg)
    {
        if (msg.IsError)
        {
            var err = msg.GetError();
            UnityEngine.Debug.LogError("You are not entitled to use this app. (" + err.Code + "): " + err.Message);
            // An entitlement error quits the application; the other two failures only log.
            Application.Quit();
            return;
        }
        Users.GetLoggedInUser().OnComplete(GetLoggedInUserCallback);
    }

    void GetLoggedInUserCallback(Message<User> msg)
    {
        if (msg.IsError)
        {
            var err = msg.GetError();
            UnityEngine.Debug.LogError("Get Logged In User error. (" + err.Code + "): " + err.Message);
            return;
        }
        myID = msg.Data.ID;
        myOculusID = msg.Data.OculusID;
    }
}
