/*
 * Builds a gray menu scene whose only entity carries a UI canvas. The canvas lays out labelled
 * text fields for an IP address and a port in a centred table.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.UI;

namespace NezBomber
{
    public class Menu : Scene, IUpdatable
    {
        private Entity menuUI;

        /// <summary>
        /// Both IUpdatable members forward to the menu entity, so the scene reports that entity's
        /// enabled flag and update order as its own.
        /// </summary>
        public bool enabled => ((IUpdatable)menuUI).enabled;        
        public int updateOrder => ((IUpdatable)menuUI).updateOrder;



        public override void initialize()
        {

            clearColor = Color.Gray;
            addRenderer(new DefaultRenderer());

            menuUI = createEntity("Menu-UI");
            menuUI.addComponent(new MenuUI());
        }
    }

    public class MenuUI : UICanvas
    {
        public override void onAddedToEntity()
        {
            base.onAddedToEntity();

            var skin = Skin.createDefaultSkin();
            var table = stage.addElement(new Table());
            // Every cell gets 10 pixels of top padding and a 170 by 30 minimum size; the two text
            // fields below set a 130 maximum width on their own cells.
            table.defaults().setPadTop(10).setMinWidth(170).setMinHeight(30);
            table.setFillParent(true).center();

            // One custom style is shared by both text fields: white text on black-, orange- and
            // red-filled drawables.
            var inputYellow = new TextFieldStyle(Graphics.instance.bitmapFont, Color.White, new PrimitiveDrawable(Color.Black), new PrimitiveDrawable(Color.Orange), new PrimitiveDrawable(Color.Red));




            Label ipTag = new Label("IPAddress :", skin);
            TextField ip = new TextField("address?", inputYellow);

            Label portTag = new Label("Port :", skin);
            TextField port = new TextField("Port?", inputYellow);




            ip.setVisible(true);
            port.setVisible(true);



            table.add(ipTag);
            table.row();
            table.add(ip).setMaxWidth(130).getElement<TextField>();
            table.row();
            table.add(portTag);
            table.row();
            table.add(port).setMaxWidth(130).getElement<TextField>();
            table.row();

            // Draws debug outlines around the table and each of its cells.
            table.debugAll();

        }






    }




}
