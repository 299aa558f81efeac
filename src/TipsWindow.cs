/*
 * Popup that shows a storage item's sprite, title and description for the int sid passed in
 * contentParams.
 */
using System.Collections;

public class TipsWindow : Window {
	public UI2DSprite sprite;
	public UILabel title;
	public UILabel description;

	public void Initialization(int sid) {
		sprite.sprite2D = SpriteManager.instance.GetSprite(sid);

        GameDataModel.StorageData model = GameData.GetModel<GameDataModel.StorageDataModel>().GetData(sid);

        title.text = model.Title;
        description.text = model.Description;
	}

	public override void OpenWindow(int id, Hashtable contentParams) {
		base.OpenWindow(id);
		
		// The value under "sid" must be a boxed int; a missing key or any other type throws on
		// this cast.
		Initialization((int)contentParams["sid"]);
	}

	public override void CloseWindow(bool CascadeClose = false) {
		base.CloseWindow(CascadeClose);
	}
}
