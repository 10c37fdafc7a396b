// Stand-in for InControl's TwoAxisInputControl and PlayerTwoAxisAction: a stick read from two Input axes, or from four actions.
using UnityEngine;

namespace InControl
{
    public class TwoAxisInputControl
    {
        readonly string xAxis, yAxis;

        internal TwoAxisInputControl(string xAxis, string yAxis)
        {
            this.xAxis = xAxis;
            this.yAxis = yAxis;
        }

        /// <summary>
        /// Reads the raw axis with no stick dead zone applied; InControl passes sticks through its
        /// dead-zone settings.
        /// </summary>
        public virtual float X => Input.GetAxis(xAxis);
        public virtual float Y => Input.GetAxis(yAxis);

        public static implicit operator Vector2(TwoAxisInputControl control)
        {
            return new Vector2(control.X, control.Y);
        }
    }

    public class PlayerTwoAxisAction : TwoAxisInputControl
    {
        readonly PlayerAction negativeX, positiveX, negativeY, positiveY;

        internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY) : base(null, null)
        {
            this.negativeX = negativeX;
            this.positiveX = positiveX;
            this.negativeY = negativeY;
            this.positiveY = positiveY;
        }

        public override float X => positiveX.Value - negativeX.Value;
        public override float Y => positiveY.Value - negativeY.Value;
    }
}
