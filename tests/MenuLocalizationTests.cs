/*
 * Checks the localization text format and lookups. Write and Read round-trip a dictionary, and a
 * line starting with '*' names a key whose value follows. LocalizedString falls back to its key or
 * its raw text when no string or format applies.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuLocalizationTests {
    [Fact]
    public void WriteReadsBackAndReadKeepsTheLastValueOfAKey() {
        var strings = new Dictionary<string, string> { { "a", "One" }, { "b", "Two\nlines" } };
        Assert.Equal(strings, Localization.Read(Localization.Write(strings)));

        // Text before the first key is dropped and the key line is trimmed. The value loses its
        // trailing spaces and blank lines, and a repeated key keeps its last value.
        Dictionary<string, string> read = Localization.Read("before any key\n*x\nfirst\n  *x  \nlast  \n\n");
        Assert.Equal(new Dictionary<string, string> { { "x", "last" } }, read);
    }

    [Fact]
    public void LabelsUseTheSystemLanguageFileOrEnglish() {
        Simulation.Language = SystemLanguage.French;
        try {
            Game.Start("Main");
            Menu.OpenOptions();
            Assert.True(Menu.Shows("Particle effects"));
            Assert.True(Localization.Instance.HasString("options.title"));

            Simulation.AddResource("Localization/French", new TextAsset("*options.title\nR\u00e9glages"));
            // The Localization object is destroyed before the reload so that the new scene makes a
            // fresh one, which reads the French resource just added.
            Object.Destroy(GameObject.Find("Localization"));
            Application.LoadLevel("Main");
            Game.Play("wait 0.1");
            Assert.Equal("R\u00e9glages", new LocalizedString("options.title").ToString());
            // A key with no string comes back as the key itself.
            Assert.Equal("menu.options", new LocalizedString("menu.options").ToString());
        } finally {
            Simulation.Language = SystemLanguage.English;
        }
    }

    [Fact]
    public void LocalizedStringsFormatTheirArgumentsOrFallBackToTheText() {
        Game.Start("Main");
        var text = new LocalizedString("{0} of {1} laps") { m_autoFormat = true, m_arguments = new object[] { 2, 3 } };
        Assert.Equal("2 of 3 laps", text.ToString());
        text.m_arguments = new object[] { 2 };
        // With too few arguments for the format, the text is returned unformatted instead of
        // throwing.
        Assert.Equal("{0} of {1} laps", text.ToString());
        text.m_autoFormat = false;
        text.m_arguments = new object[] { 2, 3 };
        Assert.Equal("{0} of {1} laps", (string)text);
    }
}
