/*
 * Tests how Overlay.Display shows a picture with its sound: how long it is held, how it fades, its
 * size, and the cooldown between flashes. The expected pitches fit 0.9 + (fade + third argument) /
 * 10. For example, a fade of 1 with 0.5 gives 1.05, a fade of 2 gives 1.15, and 1 with 0.7 gives
 * 1.07. The last test shows a true fourth argument routes through the network object while Global
 * is on.
 */
using System;
using UnityEngine;
using Xunit;

public class OverlayTests : GameTest
{
    public OverlayTests(GameFixture fixture) : base(fixture)
    {
    }

    [Fact]
    public void A_flash_is_held_faded_sized_to_the_canvas_and_cooled_down()
    {
        Set(ConfigEntries.DoRandom, false);
        Overlay.Display(0, 0, 0.5f);
        Assert.True(Flashed());
        Assert.Equal(1.05f, Sound.lastPlayedPitch, 3);
        // With a 0.5 s hold, the picture is still fully opaque at 0.4 s. By 1.0 s it is half way
        // through a 1 s fade, at about 0.5, and by 1.6 s it has faded out completely.
        Assert.True(Picture.color.a >= 1f);
        PlayerLoop.Run(0.4f);
        Assert.True(Picture.color.a >= 1f);
        Assert.Equal(1920f, Picture.rectTransform.sizeDelta.x);
        Assert.Equal(1080f, Picture.rectTransform.sizeDelta.y);
        PlayerLoop.Run(0.6f);
        Assert.InRange(Picture.color.a, 0.4f, 0.6f);
        PlayerLoop.Run(0.6f);
        Assert.Equal(0f, Picture.color.a);

        // The cooldown is Delay 1.5 + pause 0.5 + fade 1 = 3 s.
        PlayerLoop.Run(1.2f);
        GameFixture.TakeLog();
        // At 2.8 s the 3 s cooldown still has a fraction of a second left, which is logged.
        Overlay.Display(0, 0, 0.5f);
        Assert.False(Flashed());
        Assert.Contains("cooldown isn't over! (0.", GameFixture.TakeLog());
        // The call with true shows even during the cooldown.
        Overlay.Display(0, 0, 0.5f, true);
        Assert.True(Flashed());
        PlayerLoop.Run(3.1f);
        Overlay.Display(0, 0, 0.5f);
        Assert.True(Flashed());
    }

    [Fact]
    public void A_randomised_fade_lies_between_the_minimum_and_the_maximum()
    {
        // With min and max both set to 2, the randomised fade is exactly 2 s. Adding the 0.5 s
        // hold, the picture is still visible at 2.4 s and gone by 2.6 s.
        Set(ConfigEntries.MinRandomFadeout, 2f);
        Set(ConfigEntries.MaxRandomFadeout, 2f);
        Overlay.Display(0, 0, 0.5f);
        Assert.Equal(1.15f, Sound.lastPlayedPitch, 3);
        PlayerLoop.Run(2.4f);
        Assert.True(Picture.color.a > 0f);
        PlayerLoop.Run(0.2f);
        Assert.Equal(0f, Picture.color.a);
    }

    [Fact]
    public void A_picture_index_past_the_end_shows_the_last_picture()
    {
        // An index three past the end is clamped to the last picture and logged.
        Overlay.Display(Images.GetSize() + 3, 0);
        Assert.Contains("Index exceeds list size", GameFixture.TakeLog());
        Assert.Same(Images.Get(Images.GetSize() - 1).texture, Picture.sprite.texture);
    }

    [Fact]
    public void With_is_global_on_the_same_indices_reach_every_client_through_the_network_object()
    {
        Set(ConfigEntries.DoRandom, false);
        Overlay.Display(1, 2, 0.7f);
        Assert.Same(Images.Get(1).texture, Picture.sprite.texture);
        Assert.Same(AudioFiles.Get(2), Sound.lastPlayedClip);
        Assert.Equal(1.07f, Sound.lastPlayedPitch, 3);
        Overlay.Display(0, 1, 0.5f, true);
        Assert.Same(AudioFiles.Get(1), Sound.lastPlayedClip);

        EDJMNetworkObject networkObject = EDJM_Base.networkObject;
        EDJM_Base.networkObject = null;
        try
        {
            // With the network object removed, the global call throws, which shows it goes through
            // that object.
            Assert.Throws<NullReferenceException>(() => Overlay.Display(0, 0, 0.5f, true));
            Set(ConfigEntries.Global, false);
            // With Global off, the same call plays locally without needing the network object.
            Overlay.Display(0, 0, 0.5f, true);
            Assert.Same(AudioFiles.Get(0), Sound.lastPlayedClip);
        }
        finally
        {
            // The network object is put back for the later tests.
            EDJM_Base.networkObject = networkObject;
        }
    }
}
