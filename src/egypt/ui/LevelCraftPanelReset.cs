namespace egypt.ui {
    public partial class LevelCraftPanel {
        /// <summary>
        /// Drops the variable listeners and removes every row, leaving an empty panel.
        /// </summary>
        private void _reset() {
            for (int i = 0; i < this.myUpdaters.Count; i++) {
                this.myUpdaters[i].destroy();
            }
            this.myUpdaters.Clear();
            for (int i = 0; i < this.mySpecialResourceList.Count; i++) {
                this.mySpecialResourceComponentsMap.Get(this.mySpecialResourceList[i]).destroy();
            }
            this.mySpecialResourceList.Clear();
            this.mySpecialResourceComponentsMap.Clear();
            this.currentlyDisplayed = 0;
            this.myVariables = null;
        }
    }
}
