/*
 * Tests file loading behind the menu's loading screen. Opening the screen hides the buttons and
 * the server list and lowers the menu music to 0.2. A tenth of a second of frames then loads the
 * pictures and sounds the fixture wrote. The second test moves both folders aside, expects each
 * folder to be recreated with one error line apiece, and puts them back in finally.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class FilesTests : GameTest
{
    public FilesTests(GameFixture fixture) : base(fixture)
    {
    }

    [Fact]
    public void The_loading_screen_loads_every_picture_and_sound()
    {
        MenuManager menu = Game.menu;
        menu.menuButtons.SetActive(true);
        menu.loadingScreen.SetActive(false);
        // Starting at 1 means the 0.2 checked below can only come from opening the loading screen.
        menu.MenuAudio.volume = 1f;

        menu.SetLoadingScreen(true);
        Assert.False(menu.menuButtons.activeSelf);
        Assert.True(menu.loadingScreen.activeSelf);
        Assert.False(menu.serverListUIContainer.activeSelf);
        Assert.Equal(0.2f, menu.MenuAudio.volume);
        // One frame in, no "Loading files" line has been logged yet. The pictures are loaded
        // within the next 0.1 s.
        PlayerLoop.Frame();
        Assert.DoesNotContain("Loading files", GameFixture.TakeLog());

        PlayerLoop.Run(0.1f);
        string log = GameFixture.TakeLog();
        Assert.Contains("Loaded a.png", log);
        Assert.DoesNotContain("notes.txt", log);
        // The expected sizes come from the fixture's files: the 4x3 PNG written by Png(4, 3), plus
        // the JPEG. Sorting the strings makes load order irrelevant.
        Assert.Equal(new[] { "4x3", "5x2" }, Enumerable.Range(0, Images.GetSize()).Select(i => Images.Get(i).texture).Select(t => $"{t.width}x{t.height}").OrderBy(s => s));
        // The names carry no extension. The text file is never mentioned in the log, so only the
        // three sound files count.
        Assert.Equal(new[] { "one", "three", "two" }, Enumerable.Range(0, AudioFiles.GetSize()).Select(i => AudioFiles.Get(i).name).OrderBy(n => n));
    }

    [Fact]
    public void A_missing_folder_is_created_and_logged()
    {
        string[] folders = { Path.Combine(GameFixture.Folder, "images"), Path.Combine(GameFixture.Folder, "audios") };
        // Moving rather than deleting keeps the fixture's files, so the finally block can restore
        // them.
        foreach (string folder in folders) Directory.Move(folder, folder + ".kept");
        try
        {
            Game.menu.SetLoadingScreen(true);
            PlayerLoop.Run(0.2f);
            Assert.All(folders, folder => Assert.True(Directory.Exists(folder)));
            Assert.Equal(2, Regex.Matches(GameFixture.TakeLog(), @"Error.*doesn't exist! Trying to create").Count);
            // The two pictures already in the list remain; reloading from empty folders neither
            // adds nor removes any.
            Assert.Equal(2, Images.GetSize());
        }
        finally
        {
            foreach (string folder in folders)
            {
                // Delete without recursion only removes the recreated folder while it is empty.
                // The kept folder then moves back so later tests see the fixture's files.
                if (Directory.Exists(folder)) Directory.Delete(folder);
                Directory.Move(folder + ".kept", folder);
            }
        }
    }
}
