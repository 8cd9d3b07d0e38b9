/*
 * Draws a connection between two workflow action controls as a line with a triangular arrowhead
 * rotated to face along the line. SetPosition ends the line at a given point, and once ConnectTo
 * has set a target action, UpdatePosition ends it 70 units short of the target's center. Both go
 * through CalculatePostion, which needs ActionControlFrom set and the three arrow points already
 * present.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlWorkflowConnection.xaml
    /// </summary>
    public partial class UserControlWorkflowConnection : UserControl
    {
        #region Public contructors

        public UserControlWorkflowConnection()
        {
            InitializeComponent();

            // Three placeholder points, so that CalculatePostion can replace them by index 0 to 2.
            ArrowPolygon.Points.Add(new Point());
            ArrowPolygon.Points.Add(new Point());
            ArrowPolygon.Points.Add(new Point());
        }

        public UserControlWorkflowConnection(UserControlWorkflowAction actionFrom) : this()
        {
            this.ActionControlFrom = actionFrom;
            // Starts with a new model; the target action is set later through ConnectTo.
            this.Connection = new weldeRel.GUI.WorkflowConnectionModel();
        }

        public UserControlWorkflowConnection(
            weldeRel.GUI.WorkflowConnectionModel connection,
            UserControlWorkflowAction actionFrom,
            UserControlWorkflowAction actionTo) : this()
        {
            this.Connection = connection;
            this.ActionControlFrom = actionFrom;
            this.ActionControlTo = actionTo;
        }

        #endregion

        #region public methods

        public bool ConnectTo(UserControlWorkflowAction actionTo)
        {
            // Refuses to connect an action to itself and returns false, leaving the line as it
            // was.
            if (this.ActionControlFrom != actionTo)
            {
                this.ActionControlTo = actionTo;
                UpdatePosition();
                return true;
            }

            return false;
        }

        public void SetPosition(Point point)
        {
            CalculatePostion(this.ActionControlFrom.CenterPosition, point, false);
        }

        public void UpdatePosition()
        {
            CalculatePostion(this.ActionControlFrom.CenterPosition, this.ActionControlTo.CenterPosition, true);
        }

        public void CalculatePostion(Point from, Point to, bool translate)
        {
            double diffY = (from.Y - to.Y);
            // Angle in degrees, measured clockwise from straight up because screen Y grows
            // downward. A target directly above gives Atan2(0, positive) = 0°, and a target
            // directly to the right gives 90°.
            double angle = Math.Atan2((to.X - from.X), diffY) * (180 / Math.PI);

            RotateTransform rotation = new RotateTransform();
            rotation.Angle = angle;

            if (translate == true)
            {
                TranslateTransform translation = new TranslateTransform();
                // The point is moved 70 down and then rotated about the target, which pulls the
                // end 70 units back toward the source. At 0° the end becomes (to.X, to.Y + 70).
                translation.Y = 70;

                rotation.CenterX = to.X;
                rotation.CenterY = to.Y;

                TransformGroup grp = new TransformGroup();
                grp.Children.Add(translation);
                grp.Children.Add(rotation);

                to = grp.Transform(to);
            }

            ConnectLine.X1 = from.X;
            ConnectLine.Y1 = from.Y;
            ConnectLine.X2 = to.X;
            ConnectLine.Y2 = to.Y;

            // The rotation center is moved to the final end point, so the arrowhead turns around
            // where the line stops.
            rotation.CenterX = to.X;
            rotation.CenterY = to.Y;

            // Unrotated, the triangle points up, with its tip 4 units above the end point and an
            // 8-unit base 4 units below; the rotation turns it along the line.
            ArrowPolygon.Points[0] = new Point(to.X - 0, to.Y - 4);
            ArrowPolygon.Points[1] = new Point(to.X - 4, to.Y + 4);
            ArrowPolygon.Points[2] = new Point(to.X + 4, to.Y + 4);

            ArrowPolygon.RenderTransform = rotation;
        }

        #endregion

        #region properties

        public UserControlWorkflowAction ActionControlFrom { get; set; }

        public UserControlWorkflowAction ActionControlTo { get; set; }

        public weldeRel.GUI.WorkflowConnectionModel Connection { get; set; }

        public bool Delete { get; set; }
        #endregion
    }
}
