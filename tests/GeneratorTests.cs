/*
 * Checks the unit name generator against the chapters' XML name lists, and checks the deep copy
 * made by ObjectCopier. The Names helper reads the same resource the generator uses, so a
 * generated name can be split and matched against the given names and surnames. The used-names
 * test builds every full name and leaves exactly one free, which forces the generator's choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using Xunit;

public class GeneratorTests
{
    /// <summary>
    /// Loads the chapter's name resource and returns the inner text of every node the XPath
    /// matches, e.g. "//Male/N" for male given names.
    /// </summary>
    static List<string> Names(string chapter, string xpath)
    {
        XmlDocument doc = Storage.LoadXmlResource(Configuration.RESOURCE_BASE_PATH + "UnitGenerator/Names_" + chapter);
        return doc.SelectNodes(xpath).Cast<XmlNode>().Select(n => n.InnerText).ToList();
    }

    [Fact]
    public void UnitNameIsAGivenNameAndSurnameOfTheChapter()
    {
        string name = UnitGenerator.Instance.GenerateUnit("BloodAngels", Gender.Male, new List<string>());

        // Index 0 is matched against the given names and index 1 against the surnames.
        string[] parts = name.Split(' ');
        Assert.Contains(parts[0], Names("BloodAngels", "//Male/N"));
        Assert.Contains(parts[1], Names("BloodAngels", "//SurNames/N"));
    }

    [Fact]
    public void UsedNamesAreNotGivenAgain()
    {
        // This is the cross product of given names and surnames: with 10 given names and 20
        // surnames it holds 200 full names.
        var all = (from g in Names("SpaceWolves", "//Male/N") from s in Names("SpaceWolves", "//SurNames/N") select g + " " + s).ToList();
        // Taking the middle entry out and passing the rest as used leaves the generator one
        // possible answer, so the result is fixed.
        string free = all[all.Count / 2];
        all.Remove(free);

        Assert.Equal(free, UnitGenerator.Instance.GenerateUnit("SpaceWolves", Gender.Male, all));
    }

    [Fact]
    public void NameGeneratorStopsAtACountryWithoutData()
    {
        var generator = new NameGenerator();
        // The map has two entries, and a lookup for DarkAngels is expected to throw
        // KeyNotFoundException rather than return a name.
        generator.Initialize("UnitGenerator/Names_", new Dictionary<string, string> { { "Nowhere", "NW" }, { "DarkAngels", "DA" } });

        Assert.Throws<KeyNotFoundException>(() => generator.GetRandomNameByCountryCodeAndGender("DarkAngels", Gender.Male, new List<string>()));
    }

    [Fact]
    public void ObjectCopierMakesADeepCopy()
    {
        var players = new List<Player> { new Player(0, "A", UnitFaction.Faction1, UnitControllerType.Player, "a", "n1") };

        List<Player> copy = ObjectCopier.Clone(players);
        // The copy is renamed and the original must still read "A", so the two lists share no
        // Player.
        copy[0].Name = "B";

        Assert.NotSame(players[0], copy[0]);
        Assert.Equal("A", players[0].Name);
        Assert.Equal("n1", copy[0].NetworkId);
        Assert.Equal(UnitFaction.Faction1, copy[0].Faction);
        // Per these asserts, Clone returns null for null and throws ArgumentException for a
        // NameGenerator.
        Assert.Null(ObjectCopier.Clone<Player>(null));
        Assert.Throws<ArgumentException>(() => ObjectCopier.Clone(new NameGenerator()));
    }
}
