using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;

namespace egypt.ui
{
    /// <summary>
    /// Окно настроек
    /// </summary>
    public class EgyptOptionsWindow : OptionsWindow
    {

        /// <summary>
        /// Конструктор
        /// </summary>
        public EgyptOptionsWindow() : base()
        {
        }
        
        /// <summary>
        /// Установка позиции кнопки назад
        /// </summary>
        protected override void setBackButtonPosition()
        {
            // Back button sits at the same left-bottom spot as on the map window.
            EgyptUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
        }
        
    }

}
