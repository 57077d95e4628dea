/*
 * Checks the example's basic building blocks: the global manager's room join as seen by a second
 * client, the bubble and cat mini-games, the background colour cycler, and the WAV encoder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FoundationTests : GameTest
{
    [Fact]
    public void GlobalManagerJoinsTheRoomAndAnotherPlayerSeesItsVariables()
    {
        GlobalManager gm = Example.GameScene.Join("alice", "Room A");
        SmartFox bob = Player("bob", "Room A");
        List<string> changed = null;
        // The handler runs only when bob's queued events are processed, hence the ProcessEvents
        // call after the send.
        bob.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, e => changed = (List<string>)e.Params["changedVars"]);

        gm.GetSfsClient().Send(new SetRoomVariablesRequest(new List<RoomVariable> { new SFSRoomVariable("rage", "ABC") }));
        bob.ProcessEvents();

        Assert.Equal("Room A", gm.sfs.LastJoinedRoom.Name);
        Assert.Equal("alice", PlayerPrefs.GetString("Username"));
        Assert.Equal(new[] { "rage" }, changed);
        Assert.Equal("ABC", bob.LastJoinedRoom.GetVariable("rage").GetStringValue());
    }

    [Fact]
    public void BubblesRiseLeaveAndPopWithMilestones()
    {
        Scene();
        RectTransform area = Get<RectTransform>("BubbleArea");
        Run("click PlayBubbles");
        RectTransform first = (RectTransform)area.GetChild(0);
        Frames(0.5f);
        Assert.True(first.anchoredPosition.y >= 50f);

        Run("click Bubble(Clone)");
        // Destroyed objects compare equal to null, so this shows the clicked bubble was removed.
        Assert.True(first == null);
        Frames(0.5f);
        Run("click Bubble(Clone)");
        TextMeshProUGUI congrats = Get<TextMeshProUGUI>("BubbleCongrats");
        // The second pop shows the congratulation text, which 2.5 seconds later is about half
        // faded.
        Assert.Equal("Pop!", congrats.text);
        Frames(2.5f);
        Assert.InRange(congrats.color.a, 0.45f, 0.55f);

        RectTransform riser = (RectTransform)area.GetChild(0);
        // An unpopped bubble must leave the area within 5.5 seconds, by which time the text is
        // hidden too.
        Frames(5.5f);
        Assert.True(riser == null);
        Assert.False(congrats.gameObject.activeSelf);

        // PlayBubbles toggles: this click stops the game and clears the area, and the next one
        // starts it again.
        Run("click PlayBubbles");
        Assert.Equal(0, area.childCount);
        Run("click PlayBubbles");
        area.GetChild(0).GetComponent<BubblePop>().OnClick();
        Host.Frame(0.01f);
        Assert.Equal(0, area.childCount);
    }

    [Fact]
    public void CatChangesSpriteOnEachPetAndComesBackThreeSecondsAfterTheLast()
    {
        Scene();
        Run("click PlayCat");
        Image cat = Get<Image>("Cat");
        // Only the four-character set prefix is read; the suffix counts pets from _0.
        string set = cat.sprite.name.Substring(0, 4);
        Assert.Equal(set + "_0", cat.sprite.name);
        Assert.InRange(cat.rectTransform.anchoredPosition.x, -180f, 180f);
        Assert.InRange(cat.rectTransform.anchoredPosition.y, -120f, 120f);

        Run("click Cat", "click Cat", "click Cat");
        Assert.Equal(set + "_3", cat.sprite.name);
        // The fourth pet hides the cat, which must still be hidden at 2.8 seconds and back at _0
        // by 3.1.
        Run("click Cat");
        Assert.False(cat.gameObject.activeSelf);
        Frames(2.8f);
        Assert.False(cat.gameObject.activeSelf);
        Frames(0.3f);
        Assert.True(cat.gameObject.activeSelf);
        Assert.EndsWith("_0", cat.sprite.name);

        Run("click PlayCat");
        Assert.False(cat.gameObject.activeSelf);
    }

    [Fact]
    public void BackgroundFadesThroughItsColoursAndLoops()
    {
        Scene();
        Image background = Get<Image>("Background");
        Frames(0.25f);
        Assert.InRange(background.color.g, 0.4f, 0.6f);

        bool sawLast = false, loopedBack = false;
        // Up to 120 frames of 1/30 s must show the last colour and then the first again, proving
        // the cycle wraps.
        for (int frame = 0; frame < 120 && !loopedBack; frame++)
        {
            Host.Frame(1f / 30f);
            sawLast |= Math.Abs(background.color.b - 0.7f) < 0.01f && Math.Abs(background.color.g - 0.3f) < 0.01f;
            loopedBack = sawLast && Math.Abs(background.color.r - 0.9f) < 0.01f && Math.Abs(background.color.b - 0.3f) < 0.01f;
        }
        Assert.True(loopedBack);

        GameObject single = new GameObject("Single");
        single.AddComponent<Image>().color = new Color(0.1f, 0.2f, 0.3f);
        // A single colour set through reflection must be rejected with an error, leaving the Image
        // colour untouched.
        typeof(BackgroundColorCycler).GetField("colors", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(single.AddComponent<BackgroundColorCycler>(), new[] { new Color(1f, 1f, 1f) });
        Frames(0.5f);
        Assert.Contains("[error] Please assign at least 2 colors", Log);
        Assert.Equal(0.2f, single.GetComponent<Image>().color.g);
    }

    [Fact]
    public void WavUtilityWritesTheHeaderThenLittleEndianSamples()
    {
        // Two frames of two channels give four samples, so 8 data bytes follow the 44-byte header;
        // the RIFF size 44 is 52 minus 8.
        AudioClip clip = AudioClip.Create("clip", 2, 2, 8000, false);
        clip.SetData(new[] { 0f, 1f, -1f, 0.5f }, 0);

        byte[] wav = WavUtility.FromAudioClip(clip);

        Assert.Equal(52, wav.Length);
        Assert.Equal("RIFF", Encoding.ASCII.GetString(wav, 0, 4));
        Assert.Equal(44, BitConverter.ToInt32(wav, 4));
        Assert.Equal("WAVEfmt ", Encoding.ASCII.GetString(wav, 8, 8));
        // Byte rate 32000 is 8000 Hz × 2 channels × 2 bytes; block align is 2 × 2 = 4.
        Assert.Equal(new[] { 16, 1, 2, 8000, 32000, 4, 16 }, new[] { BitConverter.ToInt32(wav, 16), BitConverter.ToInt16(wav, 20), BitConverter.ToInt16(wav, 22),
            BitConverter.ToInt32(wav, 24), BitConverter.ToInt32(wav, 28), BitConverter.ToInt16(wav, 32), BitConverter.ToInt16(wav, 34) });
        Assert.Equal("data", Encoding.ASCII.GetString(wav, 36, 4));
        Assert.Equal(8, BitConverter.ToInt32(wav, 40));
        // Samples are scaled by 32767 and written little-endian: 1 → 0x7FFF, -1 → 0x8001, and 0.5
        // → 16383.5 truncated to 0x3FFF.
        Assert.Equal(new byte[] { 0, 0, 0xFF, 0x7F, 0x01, 0x80, 0xFF, 0x3F }, wav[44..]);
    }
}
