/*
 * Runs the startup gates behind the splash screen as a chain of asynchronous callbacks, where each
 * step starts the next only on success. A static flag outlives the instance, so any splash created
 * after the first hides itself at once and restarts the chain without replaying the animation. The
 * loading screen stays up for the whole chain. A failure swaps it for the no-network screen, and
 * reaching the end hands control to the game state manager.
 */
using Altitude.Game;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace M3
{
    public class UISplash : UIM3
    {
        static private bool splashShown = false;

        public string appStoreURL;

        public override void Awake()
        {
            base.Awake();
            // splashShown is static, so the first instance sets it in OnSplashAnimDone and every
            // later instance reads it here.
            if (splashShown)
            {
                Game.GetUIMgr().Hide("UISplash");
                this.OnSplashAnimDone();
            }
        }

        /// <summary>
        /// Startup chain, in order: access token, version check, settings, ads, Facebook, player
        /// sync, then the "Loading" state. A token, version check or sync failure shows UINoNet.
        /// </summary>
        public void OnSplashAnimDone()
        {
            splashShown = true;
            Game.GetUIMgr().RefreshUIList();
            Game.GetUIMgr().Show("UILoading");

            // With SkipGates set, none of the token, version, settings, ads, Facebook or sync
            // steps run, and the state switches immediately.
            if (PlatformConfig.SkipGates)
            {
                // Skip gates - Jump to next game state
                this.SwitchState();
            }
            else
            {
                AltitudePlatformMgr.Instance.ApiGetAccessToken(this.OnGetAccessToken);
            }
        }

        private void OnGetAccessToken(bool isSuccess)
        {
            if (isSuccess)
            {
                this.CheckForUpdate();
            }
            else
            {
                Game.GetUIMgr().Hide("UILoading");
                Game.GetUIMgr().Show("UINoNet");
            }
        }

        private void CheckForUpdate()
        {
            // Only the first two dot-separated parts of the bundle version are sent, so "2.3.7"
            // becomes "v2.3" and a version with no dot, such as "5", becomes "v5.0".
            string[] version = BundleInfo.Version.Split('.');
            string major = (version.Length > 0) ? version[0] : "1";
            string minor = (version.Length > 1) ? version[1] : "0";

            string formatted = string.Format("v{0}.{1}", major, minor);

            AltitudePlatformMgr.Instance.ApiCheckVersion(formatted, this.OnCheckForUpdate);
        }

        private void OnCheckForUpdate(AltitudePlatformMgr.CheckVersionResponse response)
        {
            switch (response)
            {
                // A failed check shows UINoNet, as a failed token does; its retry runs the chain again.
                case AltitudePlatformMgr.CheckVersionResponse.Failed:
                    {
                        Game.GetUIMgr().Hide("UILoading");
                        Game.GetUIMgr().Show("UINoNet");
                        break;
                    }

                case AltitudePlatformMgr.CheckVersionResponse.NeedsUpdate:
                    {
                        // The chain stops here because the app quits after opening the store page.
                        Application.OpenURL(this.appStoreURL);
                        Application.Quit();
                        break;
                    }

                case AltitudePlatformMgr.CheckVersionResponse.UpToDate:
                    {
                        AltitudePlatformMgr.Instance.ApiGetSettings("default", this.OnGetSettings);
                        break;
                    }
            }
        }

        private void OnGetSettings(HTTP.Request request)
        {
            // ads starts empty, so a failed or ads-less settings response still lets AdsMgr.Init
            // run with an empty dictionary. The chain then goes on rather than showing UINoNet.
            Dictionary<string, object> ads = new Dictionary<string, object>();

            if (null == request ||
                null == request.response ||
                200 != request.response.status)
            {
                Debug.LogWarning("GetSettings failed");
            }
            else
            {
                HTTP.Response response = request.response;
                Dictionary<string, object> data = (Dictionary<string, object>)Altitude.Game.Json.Deserialize(response.Text);
                Dictionary<string, object> settings = (Dictionary<string, object>)data["settings"];
                if (settings.ContainsKey("ads"))
                {
                    ads = (Dictionary<string, object>)settings["ads"];
                }
                else
                {
                    Debug.LogWarning("'ads' key does not exist in settings");
                }

            }

            // Facebook setup is handed to AdsMgr.Init as its continuation. In the editor with
            // editorSkipsLogin set, it goes straight to synchronization.
            Action initFacebookSocial = () => {
                if (Application.isEditor && FacebookConfig.GetInstance().editorSkipsLogin)
                {
                    this.AttemptSynchronization();
                } 
                else
                {
                    FacebookSocial.Init(this.AttemptSynchronization);
                }
            };

            // Run on the persistent Game: a later splash has hidden itself, and an inactive object
            // cannot run a coroutine.
            Game.Instance().StartCoroutine(AdsMgr.Init(ads, initFacebookSocial));
        }

        private void AttemptSynchronization()
        {
            // The callback decides between moving on to the Loading state and showing UINoNet.
            Player.GetInstance().SynchronizeIfCached(this.OnSynchronize);
        }

        private void OnSynchronize(bool isSuccess)
        {
            if (isSuccess)
            {
                // All set to move on with the flow of the game
                this.SwitchState();
            }
            else
            {
                Altitude.Game.Util.Log("Failed to synchronize cached data.");
                Game.GetUIMgr().Hide("UILoading");
                Game.GetUIMgr().Show("UINoNet");
            }
        }

        /// <summary>
        /// Requesting the "Loading" state is the final step of the chain.
        /// </summary>
        private void SwitchState()
        {
            Game.GetGameStateMgr().SetNextState("Loading");
        }
    }
}
