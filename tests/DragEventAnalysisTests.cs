/*
 * Checks how DragEventAnalysis sorts a drag into a plane: each case builds a PointerEventData with
 * only its delta set and reads back the DragPlane.
 */
using UI.Pagination;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class DragEventAnalysisTests
{
    static DragEventAnalysis.eDragPlane PlaneOf(float x, float y)
    {
        PointerEventData data = new PointerEventData(null);
        data.delta = new Vector2(x, y);
        return new DragEventAnalysis(data).DragPlane;
    }

    [Fact]
    public void DragPlaneFollowsTheLargerPartOfTheDelta()
    {
        Assert.Equal(DragEventAnalysis.eDragPlane.Horizontal, PlaneOf(-5, 2));
        Assert.Equal(DragEventAnalysis.eDragPlane.Vertical, PlaneOf(1, -3));
        // Equal sizes such as 4 and -4 are expected to give None, so only the sizes count here and
        // not the signs.
        Assert.Equal(DragEventAnalysis.eDragPlane.None, PlaneOf(4, -4));
        Assert.Equal(DragEventAnalysis.eDragPlane.None, PlaneOf(0, 0));
    }
}
