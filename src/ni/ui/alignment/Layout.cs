/*
 * Positions one UI object relative to another by a named anchor such as left-top or center-bottom,
 * or runs a caller-supplied callback instead. The abstract base holds the two objects, an Anchor
 * basis and X/Y offsets. Each subclass's execute calls the matching Anchor method on both objects'
 * alignment holders. Saved layouts store a short anchor code plus the basis name. create rebuilds
 * a layout by first choosing the subclass from the code and then reading the basis. Offsets are
 * neither written nor read, so a restored layout starts with both at 0.
 */
using App.Cheats;
using App.Jobs;
using ni.game.based;
using ni.serialization;

namespace ni.ui.alignment
{
    public abstract class Layout : ISerializable
    {
        /// <summary>
        /// The object being moved and the object it is placed against; both are set once in the
        /// constructor.
        /// </summary>
        protected readonly BaseObject myWhat;
        protected readonly BaseObject myRelative;

        /// <summary>
        /// Passed to every Anchor align call. A null basis given to the constructor becomes
        /// TOP_LEFT, and unSerialize replaces it.
        /// </summary>
        protected Anchor myBasis;

        /// <summary>
        /// Leaves the objects and basis null; LayoutDelegate builds through this constructor
        /// because it aligns nothing itself.
        /// </summary>
        protected Layout()
        {
        }

        /// <summary>
        /// Rejects null objects up front so execute never has to check them.
        /// </summary>
        protected Layout(BaseObject what, BaseObject relative,
            Anchor basis, float offsetX = 0.0f, float offsetY = 0.0f)
        {
            if (what == null)
                throw new NullArgumentException("what must not be null");

            if (relative == null)
                throw new NullArgumentException("relative must not be null");

            myWhat = what;
            myRelative = relative;
            myBasis = basis;
            if (myBasis == null)
                myBasis = Anchor.TOP_LEFT;
            OffsetX = offsetX;
            OffsetY = offsetY;
        }

        public float OffsetX { get; set; }

        public float OffsetY { get; set; }

        public virtual void execute() { }

        /// <summary>
        /// Works in two steps. First _create picks and builds the subclass with a null basis, which
        /// the constructor turns into TOP_LEFT. Then unSerialize reads the saved basis over it. For
        /// anchor "rb" and basis "BOTTOM" the result is a RightBottomLayout with basis BOTTOM and
        /// both offsets at 0.
        /// </summary>
        public static Layout create(BaseObject what, BaseObject relative,
            JsonSerializer serializer)
        {
            Layout newLayout = _create(what, relative, serializer);
            newLayout.unSerialize(serializer);
            return newLayout;
        }

        private static Layout _create(BaseObject what, BaseObject relative,
            JsonSerializer serializer)
        {
            // A missing key yields the empty string, which matches no code below and so produces a
            // LeftTopLayout; an unknown code such as "xx" does the same.
            string layoutAnchor = serializer.getString("anchor", string.Empty);

            if (layoutAnchor == "cc")
                return new CenterCenterLayout(what, relative, null);

            if (layoutAnchor == "lb")
                return new LeftBottomLayout(what, relative, null);

            if (layoutAnchor == "lc")
                return new LeftCenterLayout(what, relative, null);

            if (layoutAnchor == "rt")
                return new RightTopLayout(what, relative, null);

            if (layoutAnchor == "rb")
                return new RightBottomLayout(what, relative, null);

            if (layoutAnchor == "rc")
                return new RightCenterLayout(what, relative, null);

            if (layoutAnchor == "ct")
                return new CenterTopLayout(what, relative, null);

            if (layoutAnchor == "cb")
                return new CenterBottomLayout(what, relative, null);

            if (layoutAnchor == "sameSizeAs")
                return new SameSizeAs(what, relative, null);

            // "lt" is the default anchor
            return new LeftTopLayout(what, relative, null);
        }

        /// <summary>
        /// Subclasses write their anchor code first and then call this to add the basis, so both
        /// keys land in the same object that create reads back.
        /// </summary>
        public virtual void serialize(JsonSerializer serializer)
        {
            serializer.add("basis", myBasis.ToString());
        }

        public virtual void unSerialize(JsonSerializer serializer)
        {
            // Any name not listed, including an empty or missing value, falls through to TOP_LEFT.
            string layoutBasis = serializer.getString("basis", string.Empty);

            if (layoutBasis == "TOP")
                myBasis = Anchor.TOP;
            else if (layoutBasis == "LEFT")
                myBasis = Anchor.LEFT;
            else if (layoutBasis == "RIGHT")
                myBasis = Anchor.RIGHT;
            else if (layoutBasis == "BOTTOM")
                myBasis = Anchor.BOTTOM;
            else if (layoutBasis == "TOP_RIGHT")
                myBasis = Anchor.TOP_RIGHT;
            else if (layoutBasis == "BOTTOM_LEFT")
                myBasis = Anchor.BOTTOM_LEFT;
            else if (layoutBasis == "BOTTOM_RIGHT")
                myBasis = Anchor.BOTTOM_RIGHT;
            else if (layoutBasis == "CENTER")
                myBasis = Anchor.CENTER;
            else
                myBasis = Anchor.TOP_LEFT;
        }
    }

    /// <summary>
    /// Default layout, built by create for "lt", for an empty anchor and for any unknown code. Here
    /// the basis parameter is optional, as it is only for this class, RightBottomLayout and
    /// SameSizeAs.
    /// </summary>
    public class LeftTopLayout : Layout
    {
        public LeftTopLayout(BaseObject what, BaseObject relative,
            Anchor basis = null, float offsetX = 0.0f, float offsetY = 0.0f) :
            base(what, relative, basis, offsetX, offsetY)
        { }

        public override void execute()
        {
            base.execute();

            // Hands all position math to Anchor.alignLeftTop with both holders, the offsets and
            // the basis; this class only stores the inputs.
            Anchor.alignLeftTop(myWhat.getAlignmentHolder(), myRelative.getAlignmentHolder(),
                OffsetX, OffsetY, myBasis, false);
        }

        public override void serialize(JsonSerializer serializer)
        {
            // This code must match the one _create tests for, or a saved layout comes back as a
            // different subclass.
            serializer.add("anchor", "lt");
            base.serialize(serializer);
        }
    }

    /// <summary>
    /// Each anchored subclass below follows the same pattern: execute forwards to one Anchor
    /// method, and serialize writes the code that _create maps back to the class.
    /// </summary>
    public class LeftBottomLayout : Layout
    {
        public LeftBottomLayout(BaseObject what, BaseObject relative,
            Anchor basis, float offsetX = 0.0f, float offsetY = 0.0f) :
            base(what, relative, basis, offsetX, offsetY)
        { }

        public override void execute()
        {
            base.execute();

            Anchor.alignLeftBottom(myWhat.getAlignmentHolder(), myRelative.getAlignmentHolder(),
                OffsetX, OffsetY, myBasis, false);
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("anchor", "lb");
            base.serialize(serializer);
        }
    }

    public class LeftCenterLayout : Layout
    {
        public LeftCenterLayout(BaseObject what, BaseObject relative,
            Anchor basis, float offsetX = 0.0f, float offsetY = 0.0f) :
            base(what, relative, basis, offsetX, offsetY)
        { }

        public override void execute()
        {
            base.execute();

            Anchor.alignLeftCenter(myWhat.getAlignmentHolder(), myRelative.getAlignmentHolder(),
                OffsetX, OffsetY, myBasis, false);
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("anchor", "lc");
            base.serialize(serializer);
        }
    }

    public class RightTopLayout : Layout
    {
        public RightTopLayout(BaseObject what, BaseObject relative,
            Anchor basis, float offsetX = 0.0f, float offsetY = 0.0f) :
            base(what, relative, basis, offsetX, offsetY)
        { }

        public override void execute()
        {
            base.execute();

            Anchor.alignRightTop(myWhat.getAlignmentHolder(), myRelative.getAlignmentHolder(),
                OffsetX, OffsetY, myBasis, false);
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("anchor", "rt");
            base.serialize(serializer);
        }
    }

    public class RightBottomLayout : Layout
    {
        /// <summary>
        /// As with LeftTopLayout, the basis may be omitted and then becomes TOP_LEFT.
        /// </summary>
        public RightBottomLayout(BaseObject what, BaseObject relative,
            Anchor basis = null, float offsetX = 0.0f, float offsetY = 0.0f) :
            base(what, relative, basis, offsetX, offsetY)
        { }

        public override void execute()
        {
            base.execute();

            Anchor.alignRightBottom(myWhat.getAlignmentHolder(), myRelative.getAlignmentHolder(),
                OffsetX, OffsetY, myBasis, false);
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("anchor", "rb");
            base.serialize(serializer);
        }
    }

    public class RightCenterLayout : Layout
    {
        public RightCenterLayout(BaseObject what, BaseObject relative,
            Anchor basis, float offsetX = 0.0f, float offsetY = 0.0f) :
            base(what, relative, basis, offsetX, offsetY)
        { }

        public override void execute()
        {
            base.execute();

            Anchor.alignRightCenter(myWhat.getAlignmentHolder(), myRelative.getAlignmentHolder(),
                OffsetX, OffsetY, myBasis, false);
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("anchor", "rc");
            base.serialize(serializer);
        }
    }

    public class CenterTopLayout : Layout
    {
        public CenterTopLayout(BaseObject what, BaseObject relative,
            Anchor basis, float offsetX = 0.0f, float offsetY = 0.0f) :
            base(what, relative, basis, offsetX, offsetY)
        { }

        public override void execute()
        {
            base.execute();

            Anchor.alignCenterTop(myWhat.getAlignmentHolder(), myRelative.getAlignmentHolder(),
                OffsetX, OffsetY, myBasis, false);
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("anchor", "ct");
            base.serialize(serializer);
        }
    }

    public class CenterBottomLayout : Layout
    {
        public CenterBottomLayout(BaseObject what, BaseObject relative,
            Anchor basis, float offsetX = 0.0f, float offsetY = 0.0f) :
            base(what, relative, basis, offsetX, offsetY)
        { }

        public override void execute()
        {
            base.execute();

            Anchor.alignCenterBottom(myWhat.getAlignmentHolder(), myRelative.getAlignmentHolder(),
                OffsetX, OffsetY, myBasis, false);
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("anchor", "cb");
            base.serialize(serializer);
        }
    }

    /// <summary>
    /// Saved as "cc"; execute calls Anchor.alignCenter.
    /// </summary>
    public class CenterCenterLayout : Layout
    {
        public CenterCenterLayout(BaseObject what, BaseObject relative,
            Anchor basis, float offsetX = 0.0f, float offsetY = 0.0f) :
            base(what, relative, basis, offsetX, offsetY)
        { }

        public override void execute()
        {
            base.execute();

            Anchor.alignCenter(myWhat.getAlignmentHolder(), myRelative.getAlignmentHolder(),
                OffsetX, OffsetY, myBasis, false);
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("anchor", "cc");
            base.serialize(serializer);
        }
    }

    /// <summary>
    /// Forwards only the two holders to Anchor.sameSizeAs; the offsets and basis are stored and the
    /// basis is saved, but execute does not pass them on.
    /// </summary>
    public class SameSizeAs : Layout
    {
        public SameSizeAs(BaseObject what, BaseObject relative,
            Anchor basis = null, float offsetX = 0.0f, float offsetY = 0.0f) :
            base(what, relative, basis, offsetX, offsetY)
        { }

        public override void execute()
        {
            base.execute();
            Anchor.sameSizeAs(myWhat.getAlignmentHolder(),
                myRelative.getAlignmentHolder(), false);
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("anchor", "sameSizeAs");
            base.serialize(serializer);
        }
    }

    /// <summary>
    /// Wraps an arbitrary callback as a layout so code can run in the same execute sequence as
    /// anchored layouts. It has no target objects and no basis.
    /// </summary>
    public class LayoutDelegate : Layout
    {
        private readonly Callback myLayoutDelegate;

        public LayoutDelegate(Callback layoutDelegate)
        {
            if (layoutDelegate == null)
                throw new NullArgumentException("layoutDelegate must not be null");

            myLayoutDelegate = layoutDelegate;
        }

        public override void execute()
        {
            base.execute();
            // Runs the callback on every execute; what it changes is up to the caller.
            myLayoutDelegate();
        }

        public override void serialize(JsonSerializer serializer)
        {
            // A callback cannot be written to JSON, so saving throws; code that serializes layouts
            // has to leave these out.
            throw new MissingComponentException("Cannot be serialized");
        }
    }
}
