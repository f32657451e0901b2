/*
 * Reads the shipped data tables through GameData the same way the game does, and checks three
 * things: cells parse as numbers or enum members, IDs named in one table exist in another, and
 * values stay inside the ranges the game code expects. Parse calls whose result is dropped act as
 * assertions, because a FormatException or ArgumentException fails the test. Table gives callers a
 * table that is already asserted non-null. EnglishText looks up Language rows by position, and
 * that only works because the Language test proves the IDs run from 1 without gaps.
 */
using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The shipped tables, read through GameData as the game reads them, hold the shapes its code
/// relies on, so that a data slip fails here and not in play.
/// </summary>
public class DataTests
{
    /// <summary>
    /// Fails at once on a missing table, so callers can loop over the rows without a null check.
    /// </summary>
    static List<Dictionary<string, string>> Table(string name)
    {
        List<Dictionary<string, string>> rows = GameData.getRecords(name);
        Assert.NotNull(rows);
        return rows;
    }

    [Fact]
    public void EveryCityStageIsAStageWithItsPerAdvanceColumns()
    {
        // Collects stage IDs across every city. HashSet.Add returns false on a repeat, so a stage
        // listed by two cities fails with that stage's ID in the message.
        HashSet<string> seen = new HashSet<string>();
        foreach (Dictionary<string, string> city in Table("City"))
        {
            double.Parse(city["SeedMoney"]);
            for (int i = 1; i <= 10; i++)
            {
                string id = city["S" + i];
                Dictionary<string, string> stage = GameData.getRecord("ProductPipeline", id);
                Assert.True(stage != null, "City " + city["ID"] + " S" + i + " = " + id);
                Assert.True(seen.Add(id), "stage " + id + " in two cities");
                // The ID only has to parse as an int, and the parsed value is unused.
                int.Parse(stage["ID"]);
                Assert.InRange(int.Parse(stage["MaxLevel"]), 1, 6);
                Assert.InRange(int.Parse(stage["SubLevel"]), 1, 5);
                Assert.InRange(int.Parse(stage["MaxAdvance"]), 1, 2);
                // Only the advance columns up to MaxAdvance are read. With MaxAdvance 2, that
                // means StrengthenPrice1 and StrengthenPrice2; any higher-numbered columns go
                // unchecked.
                for (int a = 1; a <= int.Parse(stage["MaxAdvance"]); a++)
                {
                    double.Parse(stage["StrengthenPrice" + a]);
                    float.Parse(stage["StrengthenRate" + a]);
                    double.Parse(stage["ProductPrice" + a]);
                    // Name cells hold Language IDs, and EnglishText turns each one into the
                    // English text, which must not be empty.
                    Assert.NotEmpty(EnglishText(stage["Name" + a]));
                }
                Assert.NotNull(GameData.getRecord("ProductAdvance", stage["Advance"]));
            }
        }
    }

    [Fact]
    public void LanguageRowsRunWithoutGapsAndEveryTextIdIsInThem()
    {
        List<Dictionary<string, string>> rows = Table("Language");
        // Counts the leading rows whose ID equals their 1-based position and stops at the first
        // mismatch. For example, IDs 1, 2, 3, 5 give run 3. Any ID from 1 to run can then be read
        // as rows[id - 1].
        int run = 0;
        while (run < rows.Count && rows[run]["ID"] == (run + 1).ToString()) run++;
        foreach (string id in new[] { "5", "9", "14", "15", "30", "32", "33", "34", "35", "36", "37", "38", "39", "50", "51", "52", "75", "235" })
        {
            Assert.InRange(int.Parse(id), 1, run);
        }
        foreach (string table in new[] { "City", "Worker", "Director" })
        {
            // The Name cells of City, Worker and Director rows are read by position too, so they
            // must also fall inside the gap-free run.
            foreach (Dictionary<string, string> row in Table(table)) Assert.InRange(int.Parse(row["Name"]), 1, run);
        }
        Assert.Contains("{0}", rows[8]["En"]);
        // These IDs are looked up by ID and not by position, so they only have to be present; they
        // may lie past the run.
        foreach (string id in new[] { "1001", "1002", "1003", "1004", "1005", "1007" }) Assert.NotNull(GameData.getRecord("Language", id));
    }

    [Fact]
    public void EnumCellsParseAndTheFixedIdsExist()
    {
        foreach (Dictionary<string, string> row in Table("Shop"))
        {
            // Enum.Parse throws on any name that is not a member, so an unknown value in the sheet
            // fails here.
            Enum.Parse(typeof(ShopTag), row["ShopType"]);
            Enum.Parse(typeof(ProductsType), row["ProductType"]);
            if (row["IAPType"] != "") Enum.Parse(typeof(IAPType), row["IAPType"]);
        }
        foreach (Dictionary<string, string> row in Table("Director"))
        {
            Enum.Parse(typeof(DirectorStageType), row["StageType"]);
            Enum.Parse(typeof(DirectorFuncType), row["Function"]);
        }
        foreach (string itemId in new[] { "5", "6", "7", "8", "10" })
        {
            // The array reads as column/value pairs. Each listed item must match exactly one
            // Android Shop row, so a missing row fails and so does a duplicate.
            Assert.Single(GameData.getRecords("Shop", new[] { "ItemID", itemId, "SystemType", "Android" }));
        }
        Assert.NotNull(GameData.getRecord("Director", "9998"));
        Assert.NotNull(GameData.getRecord("Director", "9999"));
        foreach (Dictionary<string, string> worker in Table("Worker"))
        {
            Assert.NotNull(GameData.getRecord("ProductPipeline", worker["ProductPipeline"]));
            Assert.InRange(int.Parse(worker["MaxLevel"]), 1, 3);
        }
        foreach (Dictionary<string, string> level in Table("TransferPipeline"))
        {
            // Each row needs at least one column whose name starts with "Rate" and whose cell
            // GameData.isNull does not judge null.
            Assert.Contains(level.Keys, k => k.StartsWith("Rate") && !GameData.isNull(level[k]));
        }
    }

    /// <summary>
    /// Looks up by position: id "5" reads rows[4]. A non-numeric id throws FormatException, and an
    /// id past the end throws ArgumentOutOfRangeException.
    /// </summary>
    static string EnglishText(string id)
    {
        return Table("Language")[int.Parse(id) - 1]["En"];
    }
}
