/*
 * Checks the grid model: tile numbering, neighbour lookups and distances on square and hex grids,
 * where the layouts place tiles, and the direction and turn helpers. Each test builds its grid
 * through the Grid helper. That helper also sets the grid's GameModel as Combat.Model, shared
 * static state that each test replaces before it queries tiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using Xunit;

public class GridTests
{
    /// <summary>
    /// InitSquare(3, 4) gives 3 rows of 4 columns, as the numbering test shows: row 3 is out of
    /// range and tile (2, 1) has id 2*4+1 = 9.
    /// </summary>
    static GridModel Grid(bool hex)
    {
        var model = new GameModel();
        model.Grid = new GridModel();
        if (hex) model.Grid.InitHex(4, 4); else model.Grid.InitSquare(3, 4);
        // The model is installed globally here, so the helper must run before any tile query in a
        // test.
        Combat.Model = model;
        return model.Grid;
    }

    /// <summary>
    /// Each component is compared to three decimal places, because hex offsets involve square roots
    /// such as 1.732.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 3);
        Assert.Equal(expected.y, actual.y, 3);
        Assert.Equal(expected.z, actual.z, 3);
    }

    [Fact]
    public void TilesAreNumberedRowByRow()
    {
        var grid = Grid(false);
        TileModel tile = grid.GetTile(2, 1);
        Assert.Equal(9, tile.Id);
        Assert.Same(tile, grid.GetTile(9));
        // Out-of-range rows and negative columns give null rather than throwing.
        Assert.Null(grid.GetTile(3, 0));
        Assert.Null(grid.GetTile(0, -1));
    }

    [Fact]
    public void LayoutsPlaceTilesScaledAndRotated()
    {
        // Both tile coordinates are multiplied by the scale of 2, so (2, 1) lands at x = 4 and z =
        // 2.
        Near(new Vector3(4, 0, 2), new SquareGridLayout().GetOffset(2, 1, 0, 2));
        // A 90-degree rotation maps (4, 2) on the xz plane to (-2, 4).
        Near(new Vector3(-2, 0, 4), new SquareGridLayout().GetOffset(2, 1, 90, 2));
        // odd rows are shifted half a column
        Near(new Vector3(3, 0, 1.732f), new HexGridLayout().GetOffset(1, 0, 0, 2));
        // 1.732 and 3.464 are sqrt(3) and 2*sqrt(3) to three places.
        Near(new Vector3(0, 0, 3.464f), new HexGridLayout().GetOffset(0, 1, 0, 2));
    }

    [Fact]
    public void SquareNeighboursAndDistances()
    {
        var grid = Grid(false);
        TileModel t = grid.GetTile(1, 1);
        Assert.Same(grid.GetTile(1, 0), grid.GetLeft(t));
        Assert.Same(grid.GetTile(1, 2), grid.GetRight(t));
        Assert.Same(grid.GetTile(0, 1), grid.GetTop(t));
        Assert.Same(grid.GetTile(2, 1), grid.GetBottom(t));
        Assert.Null(grid.GetTop(grid.GetTile(0, 1)));

        // Distance on the square grid adds row and column steps, 2 + 3 = 5, while PointDistance is
        // straight-line, sqrt(2*2 + 3*3) = sqrt(13).
        Assert.Equal(5, grid.GetTile(0, 0).Distance(grid.GetTile(2, 3)));
        Assert.Equal(Math.Sqrt(13), grid.GetTile(0, 0).PointDistance(grid.GetTile(2, 3)), 6);
        // Range 1 around (1, 1) yields only the four edge neighbours, not the diagonals.
        Assert.Equal(4, grid.FindTilesInRange(t, 1).Length);
    }

    [Fact]
    public void HexNeighboursAreTheTilesAtDistanceOne()
    {
        var grid = Grid(true);
        // One odd row and one even row are checked, because odd rows are shifted half a column and
        // so have different neighbour offsets.
        foreach (var (i, j) in new[] { (1, 1), (2, 2) })
        {
            TileModel t = grid.GetTile(i, j);
            var neighbours = t.GetNeighbours().Cast<TileModel>().Select(n => n.Id).OrderBy(id => id);
            Assert.Equal(6, neighbours.Count());
            // Both sequences are sorted by id, so the six neighbours must be exactly the range-1
            // tiles, in any order.
            Assert.Equal(grid.FindTilesInRange(t, 1).Select(n => n.Id).OrderBy(id => id), neighbours);
        }
        Assert.Equal(2, grid.GetTile(0, 0).Distance(grid.GetTile(2, 1)));
        Assert.Equal(3, grid.GetTile(0, 0).Distance(grid.GetTile(0, 3)));
    }

    [Fact]
    public void DirectionsBetweenTilesAndTurns()
    {
        var grid = Grid(false);
        TileModel t = grid.GetTile(1, 1);
        Assert.Equal(UnitDirections.North, t.GetDirection(grid.GetTile(0, 1)));
        // From (1, 1) to (2, 3) is one row down and two columns right: the four-way direction
        // picks East and the eight-way one picks SE.
        Assert.Equal(UnitDirections.East, t.GetDirection(grid.GetTile(2, 3)));
        Assert.Equal(UnitDirections8.SE, t.GetDirection8(grid.GetTile(2, 3)));
        // As asserted, left of North is West and right of West is North, so turns step through
        // North, East, South and West.
        Assert.Equal(UnitDirections.West, TileModel.TurnLeft(UnitDirections.North));
        Assert.Equal(UnitDirections.North, TileModel.TurnRight(UnitDirections.West));
        Assert.Equal(UnitDirections.South, TileModel.Turn180(UnitDirections.North));
    }
}
