using System.Collections.Generic;
using System.Linq;
using Briralix;
using Briralix.Ixvatec;
using Example;
using Stubs;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;
using Zenject;

namespace Tests
{
    public class AudioTweenTests : TestGame
    {
        // Opening a picture from the library: the click sounds, and the library image grows into the splash screen.
        [Fact]
        public void OpeningAPictureSoundsAndTweensItsImageIntoTheSplash()
        {
            StartServer();
            var game = Boot();
            StubLog.Clear();
            game.Click("img_cat/_button");
            Assert.Contains("[Audio] play on_item_select (one shot)", StubLog.Lines);

            var tween = GameStart.FindByPath("UISplashScreen/Viewer/Image").GetComponent<Briralix.UIRectTransformTweenScale>();
            Assert.Equal(new Vector2(1080, 1080), tween.GetFinishValue());
            RunUntil(() => !tween.Active);
            Assert.Equal(new Vector2(1080, 1080), tween.GetComponent<RectTransform>().sizeDelta);
            Assert.Equal(Vector2.zero, tween.GetComponent<RectTransform>().anchoredPosition);
            RunUntil(() => Object.FindObjectsOfType<UISymbolItem>().Length > 0);
            Assert.NotEmpty(Object.FindObjectsOfType<UISymbolItem>());
        }

        // A right tap brushes, a wrong one misses: each sound follows the sound setting, each vibration its own setting.
        [Theory]
        [InlineData(true, true, false)]
        [InlineData(false, false, true)]
        public void TapsSoundAndVibrateAsTheSettingsSay(bool sounds, bool vibrateRight, bool vibrateWrong)
        {
            StartServer();
            var game = Boot();
            game.Click("img_cat/_button");
            RunUntil(() => Object.FindObjectsOfType<UISymbolItem>().Length > 0);
            Engine.Run(1f);
            var settings = RuntimeGameConfig.Instance.Settings;
            settings.Sounds = sounds;
            settings.VibrationRight = vibrateRight;
            settings.VibrationWrong = vibrateWrong;
            game.Click("Symbol 1");
            StubLog.Clear();

            game.Tap(new Vector2(202, 1117));
            game.Tap(new Vector2(427, 1117));

            Assert.Equal(sounds, StubLog.Lines.Contains("[Audio] play brushHit (one shot)"));
            Assert.Equal(sounds, StubLog.Lines.Contains("[Audio] play hitMissed (one shot)"));
            Assert.Equal(vibrateRight, StubLog.Lines.Any(l => l.StartsWith("[Vibro] lite")));
            Assert.Equal(vibrateWrong, StubLog.Lines.Any(l => l.StartsWith("[Vibro] heavy")));
        }

        // A one-shot sound is not played again while its clip (0.2 s) still sounds.
        [Fact]
        public void ASoundIsNotRepeatedWhileItsClipPlays()
        {
            StartServer();
            Boot();
            StubLog.Clear();
            AudioManager.PlayOneShot(GameEnums.Sounds.Click);
            Engine.Run(0.1f);
            AudioManager.PlayOneShot(GameEnums.Sounds.Click);
            Engine.Run(0.2f);
            AudioManager.PlayOneShot(GameEnums.Sounds.Click);
            Assert.Equal(2, StubLog.Lines.Count(l => l == "[Audio] play Click (one shot)"));
        }

        // Music plays only with the music setting on; its play signal fires either way, its stop signal only for the playing clip.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MusicFollowsItsSettingAndSignalsPlayAndStop(bool musics)
        {
            StartServer();
            Boot();
            var fired = new List<object>();
            var bus = Resolve<SignalBus>();
            bus.Subscribe<OnPlayAudioClipSignal>(s => fired.Add(s));
            bus.Subscribe<OnStopAudioClipSignal>(s => fired.Add(s));
            RuntimeGameConfig.Instance.Settings.Musics = musics;
            var clip = Resolve<GameConfig>().Sounds[GameEnums.Sounds.Win];
            StubLog.Clear();

            AudioManager.Instance.PlayAudio(clip);
            Assert.Equal(musics, AudioManager.Instance.StopAudio(clip));

            Assert.Equal(musics, StubLog.Lines.Contains("[Audio] play Win"));
            Assert.Equal(musics ? 2 : 1, fired.Count);
            Assert.IsType<OnPlayAudioClipSignal>(fired[0]);
        }

        // With a linear speed curve a tween's value moves evenly over its time, waits its delay forward, and on reaching
        // its end stops and calls back; played back it returns to the start; a finish callback may play it again.
        [Fact]
        public void TweenValueMovesEvenlyToItsEndAndBack()
        {
            var go = Object.Instantiate(PrefabLoader.FromJson(
                "{\"name\":\"Fade\",\"components\":[{\"type\":\"UnityEngine.CanvasGroup\"},{\"type\":\"Briralix.UICanvasAlphaTween\"," +
                "\"fields\":{\"_obj\":{\"ref\":\"\"},\"_time\":1,\"_delay\":0.5,\"_reverseIgnoreDelay\":true,\"_finishValue\":0," +
                "\"_speedCurve\":{\"keys\":[{\"time\":0,\"value\":0,\"outTangent\":1},{\"time\":1,\"value\":1,\"inTangent\":1}]}}}]}"));
            go.SetActive(true);
            Engine.Step();
            var group = go.GetComponent<CanvasGroup>();
            var tween = go.GetComponent<Briralix.UICanvasAlphaTween>();
            var done = 0;

            tween.Play(true, null, () => done++);
            Engine.Run(0.45f);
            Assert.Equal(1f, group.alpha, 3);
            Engine.Run(0.3f);
            Assert.InRange(group.alpha, 0.7f, 0.8f);
            Engine.Run(0.25f);
            Assert.InRange(group.alpha, 0.45f, 0.55f);
            Engine.Run(0.6f);
            Assert.Equal(0f, group.alpha, 3);
            Assert.False(tween.Active);
            Assert.Equal(1, done);

            tween.Play(false);
            Engine.Run(0.5f);
            Assert.InRange(group.alpha, 0.45f, 0.55f);
            Engine.Run(0.6f);
            Assert.Equal(1f, group.alpha, 3);

            tween.Play(true, null, () => tween.Play(false));
            Engine.Run(1.7f);
            Assert.True(tween.Active);
            Engine.Run(1f);
            Assert.Equal(1f, group.alpha, 3);
        }
    }
}
