/*
 * Drives one bocce part's tab. It holds the index of the previewed look, cycles it with
 * wrap-around, applies it to the assembler and shows its price or owned state. Enabling the tab
 * moves the camera to this part's display position. The layer totals prices through GetActiveLook,
 * and save or buy store the index or add it to the inventory.
 */
using UnityEngine;

public class CustomisationTabController : MonoBehaviour {
	public BocceCustomisationCamera cam;
	public BoccePropertyType modelType;
	public BocceAssembler bocceAssembler;
	int currentLooksIndex;
	public BocceCustomisationLayer customisationLayer;
	public UISprite dollarsSprite;
	public UISprite coinsSprite;
	public UISprite msgSprite;
	public UILabel dollarsLabel;
	public UILabel coinsLabel;
	public UILabel msgLabel;

	/// <summary>
	/// Wraps at both ends: with max 3, index 2 going forward becomes 0 and index 0 going back
	/// becomes 2.
	/// </summary>
	int updateIndex(int index,int max,bool forward){
		index += forward ? 1 : -1;
		if(index < 0){
			index = max-1;
		}else if(index >= max){
			index = 0;
		}
		return index;
	}
	/// <summary>
	/// Reloads the saved active index, discarding any unsaved preview, and reapplies that look.
	/// </summary>
	public void Init(){
		currentLooksIndex = GGPlayerSettings.instance.BoccePropertyForType(modelType).activeIndex;
		BocceModelConfig.instance.bocceModels[(int)modelType].ApplyLook(bocceAssembler,currentLooksIndex);
		UpdatePrice ();
		customisationLayer.OnModelUpdated();
	}
	void OnEnable(){
		cam.SetNewDestination(modelType);
		UpdatePrice ();
	}
	public void OnClickLeft(){
		OnClick(false);
	}
	public void OnClickRight(){
		OnClick(true);
	}
	void OnClick(bool forward){
		// max is the number of looks defined for this part.
		currentLooksIndex = updateIndex(currentLooksIndex,BocceModelConfig.instance.bocceModels[(int)modelType].look.Count,forward);
		BocceModelConfig.BoccePart part = BocceModelConfig.instance.bocceModels[(int)modelType];
		BocceModelConfig.ModelLook look = part.GetModelLook(currentLooksIndex);
		part.ApplyLook(bocceAssembler,currentLooksIndex);
		UpdatePrice();
		customisationLayer.OnModelUpdated();
	}

	public void UpdatePrice(){
		BocceModelConfig.ModelLook look = GetActiveLook();
		coinsSprite.gameObject.SetActive(false);
		dollarsSprite.gameObject.SetActive(false);
		msgSprite.gameObject.SetActive(false);
		// Ownership is checked first, so an owned priced look shows "owned". A coin price takes
		// precedence over a dollar price, and free looks also show "owned".
		if (PlayerInventory.instance.isOwned(modelType,currentLooksIndex)) {
			msgLabel.text = "owned";
			msgSprite.gameObject.SetActive(true);
		}else if (look.coinPrice > 0) {
			UITools.ChangeText (coinsLabel, GGFormat.FormatPrice (look.coinPrice,false));

			coinsSprite.gameObject.SetActive(true);
		}else if (look.dollarPrice > 0) {
			UITools.ChangeText (dollarsLabel, GGFormat.FormatPrice (look.dollarPrice,false));

			dollarsSprite.gameObject.SetActive(true);
		}else{
			msgLabel.text = "owned";
			msgSprite.gameObject.SetActive(true);
		}
	}

	public BocceModelConfig.ModelLook GetActiveLook(){
		return BocceModelConfig.instance.bocceModels[(int)modelType].GetModelLook(currentLooksIndex);
	}

	public void OnSaveBocce(){
		GGPlayerSettings.instance.SaveBocceProperty(currentLooksIndex,modelType);
		UpdatePrice();
	}

	/// <summary>
	/// Already owned looks are skipped, so buying never adds the same item twice.
	/// </summary>
	public void OnBuyBocce(){
		if (PlayerInventory.instance.isOwned (modelType, currentLooksIndex)) {
			// it is already bought		
			return;
		}
		PlayerInventory.instance.buyItem (modelType, currentLooksIndex);
	}

}
