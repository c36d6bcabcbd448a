/*
 * Round-trips a small settings object through XMLSerializableHelper, both as a named file under
 * persistent data and as XML text, and checks the callback lists the Event types keep.
 * SavedSettings is the plain class written and read back, and its public fields are what the XML
 * holds.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SavedSettings {
    public string name;
    public int laps;
    /// <summary>
    /// The list is created here so the collection initializer in the test can add to it.
    /// </summary>
    public List<float> times = new List<float>();
}

public class XmlFileTests {
    [Fact]
    public void WrittenObjectReadsBackFromPersistentData() {
        Game.Start("Main");
        var saved = new SavedSettings { name = "Town", laps = 3, times = { 61.5f, 59.25f } };
        XMLSerializableHelper.Write(saved, "settings");
        Assert.True(XMLSerializableHelper.Exists("settings"));

        var read = (SavedSettings)XMLSerializableHelper.Read(typeof(SavedSettings), "settings");
        Assert.Equal("Town", read.name);
        Assert.Equal(3, read.laps);
        Assert.Equal(new List<float> { 61.5f, 59.25f }, read.times);

        XMLSerializableHelper.Delete("settings");
        Assert.False(XMLSerializableHelper.Exists("settings"));
        // A second Delete of the missing file is expected to pass quietly, while Read of it throws
        // FileNotFoundException.
        XMLSerializableHelper.Delete("settings");
        Assert.Throws<System.IO.FileNotFoundException>(() => XMLSerializableHelper.Read(typeof(SavedSettings), "settings"));
    }

    [Fact]
    public void SerializedTextParsesToTheSameValues() {
        string xml = XMLSerializableHelper.SerializeObject(new SavedSettings { name = "SkyCity", laps = 2 });
        var parsed = (SavedSettings)XMLSerializableHelper.Parse(typeof(SavedSettings), xml);
        Assert.Equal("SkyCity", parsed.name);
        Assert.Equal(2, parsed.laps);
    }
}

public class EventTests {
    [Fact]
    public void ListenersRunInOrderWithDuplicatesAndFirstMatchRemoved() {
        var calls = new List<string>();
        Event<int>.Callback a = v => calls.Add("a" + v), b = v => calls.Add("b" + v);
        Event<int> evt = null;
        // A null Event reads as false, and += on it yields an event holding the callback.
        Assert.False(evt);
        evt += a; evt += b; evt += a;
        Assert.True(evt);
        evt.Call(1);
        // -= removes only the first match, leaving b then a.
        evt -= a;
        evt.Call(2);
        Assert.Equal(new[] { "a1", "b1", "a1", "b2", "a2" }, calls);

        evt -= b; evt -= a; evt -= a;
        Assert.False(evt);
        Event<int> none = null;
        // -= on a null Event still returns an event, not null.
        none -= a;
        Assert.NotNull(none);
    }

    [Fact]
    public void TwoAndThreeArgumentEventsPassEveryArgument() {
        string got = null;
        Event<string, int> two = null;
        two += (s, i) => got = s + i;
        two.Call("lap", 2);
        Assert.Equal("lap2", got);
        Event<string, int, bool> three = null;
        three += (s, i, f) => got = s + i + f;
        three.Call("lap", 3, true);
        Assert.Equal("lap3True", got);
    }
}
