/*
 * Stand-in for PTGame's UI extension (PTGame.UIExtensions): the rounded-rectangle graphic keeps its
 * colour and corner size. Nothing is drawn.
 */
using UnityEngine.UI;

namespace PTGame.UIExtensions
{
    public class PTRoundRectGraphic : Graphic
    {
        public float _cornerArea;
    }
}
