// Stand-in for the Nez engine (not the engine itself): only the UI calls that NezBomber's Menu makes, so that it builds. It lays out and draws nothing: no start of the game opens the Menu.
using Microsoft.Xna.Framework;
using Nez.BitmapFonts;

namespace Nez.UI
{
    public class UICanvas : RenderableComponent
    {
        public readonly Stage stage = new Stage();

        public override void render(Graphics graphics, Camera camera)
        {
        }
    }

    public class Stage
    {
        public T addElement<T>(T element) where T : Element
        {
            // In this stub the element is returned without being added anywhere. Nez's Stage adds
            // it to its root group, so that it is laid out and drawn.
            return element;
        }
    }

    public class Skin
    {
        public static Skin createDefaultSkin()
        {
            return new Skin();
        }
    }

    public class Element
    {
        public void setVisible(bool visible)
        {
        }
    }

    public class Table : Element
    {
        public Cell defaults()
        {
            return new Cell(null);
        }

        public Table setFillParent(bool fillParent)
        {
            return this;
        }

        public Table center()
        {
            return this;
        }

        public Cell add(Element element)
        {
            return new Cell(element);
        }

        public void row()
        {
        }

        public void debugAll()
        {
        }
    }

    public class Cell
    {
        readonly Element _element;

        public Cell(Element element)
        {
            _element = element;
        }

        public Cell setPadTop(float padTop) => this;
        public Cell setMinWidth(float minWidth) => this;
        public Cell setMinHeight(float minHeight) => this;
        public Cell setMaxWidth(float maxWidth) => this;

        public T getElement<T>() where T : Element
        {
            return (T)_element;
        }
    }

    public class Label : Element
    {
        public Label(string text, Skin skin)
        {
        }
    }

    public class TextField : Element
    {
        public TextField(string text, TextFieldStyle style)
        {
        }
    }

    public interface IDrawable
    {
    }

    public class PrimitiveDrawable : IDrawable
    {
        public PrimitiveDrawable(Color color)
        {
        }
    }

    public class TextFieldStyle
    {
        public TextFieldStyle(BitmapFont font, Color fontColor, IDrawable cursor, IDrawable selection, IDrawable background)
        {
        }
    }
}
