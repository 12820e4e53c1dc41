using UnityEngine;
using ProtoModels;

/// <summary>
/// Drives TournamentScene: one layer showing the current tournament's round and next opponent,
/// with a play button, or the final result once the tournament is over.
/// </summary>
public class TournamentMenu : MonoBehaviour {
	private TournamentLayer layer;

	private void Start() {
		// With no tournament chosen there is nothing to show: back to the menu, as the back arrow goes.
		if (TournamentController.instance.tournament == null) {
			Application.LoadLevel("MenuScene");
			return;
		}
		UIToolkit sprites = GameObject.Find("UIToolkit-Sprites").GetComponent<UIToolkit>();
		UIToolkit sprites2 = GameObject.Find("UIToolkit-Sprites2").GetComponent<UIToolkit>();
		UIToolkit fonts = GameObject.Find("UIToolkit-Fonts").GetComponent<UIToolkit>();

		sprites2.addSprite("menu-background.png", 0, 0, 6);

		layer = new TournamentLayer();
		layer.Init(sprites, sprites2, fonts);
		layer.onBack += delegate() {
			Application.LoadLevel("MenuScene");
		};
		layer.hidden = false;
	}
}

public class TournamentLayer : LayerBase
{
	public event OnClickAction onBack;

	public void Init(UIToolkit sprites, UIToolkit sprites2, UIToolkit fonts)
	{
		UIText futura19 = new UIText(fonts, "futura-19", "futura-19.png");
		UIText futura14 = new UIText(fonts, "futura-14", "futura-14.png");
		Tournament tournament = TournamentController.instance.tournament;

		beginUpdates();

		float x = Screen.width * 0.5f;
		float y = Screen.height * 0.2f;
		AddText(futura19, PlayerInventory.instance.tournamentName(tournament.type), x, y);

		LeagueMemberDAO human = tournament.players[0];
		if (tournament.isOver()) {
			AddFlag(sprites, human.flag, x, y + 60);
			AddText(futura19, tournament.isWon() ? "You won the tournament!" : "You are out of the tournament!", x, y + 120);
		}
		else {
			AddText(futura14, "Round " + (tournament.round + 1) + " of " + tournament.rounds, x, y + 30);
			LeagueMemberDAO opponent = tournament.NextOpponent();
			AddFlag(sprites, human.flag, x - 120, y + 80);
			AddText(futura14, human.name, x - 120, y + 120);
			UISprite vs = sprites.addSprite("vs-string.png");
			vs.pixelsFromTopLeft((int)((y + 80 - vs.height * 0.5f) / UI.scaleFactor), (int)((x - vs.width * 0.5f) / UI.scaleFactor));
			addChild(vs);
			AddFlag(sprites, opponent.flag, x + 120, y + 80);
			AddText(futura14, "Next opponent: " + opponent.name, x + 120, y + 120);

			GGZoomButton play = GGZoomButton.create(sprites2, "play-button.png", "play-button.png", 0, 0);
			play.pixelsFromTopLeft((int)((y + 170) / UI.scaleFactor), (int)((x - play.width * 0.5f) / UI.scaleFactor));
			play.onTouchUpInside += (UIButton a) =>
			{
				// The opponent is read from the tournament here, in SetTournament; MatchController
				// reports the result back to the same tournament object.
				MatchController.MatchParameters @params = MatchController.MatchParameters.CreateDefault();
				@params.player1Flag = human.flag;
				@params.SetTournament(tournament);
				ScreenNavigation.instance.LoadMatch(@params);
			};
			addChild(play);
		}

		AddBackButton(sprites2, delegate() { onBack(); });

		endUpdates();
	}

	/// <summary>
	/// Adds a text centred on x, with its top at y.
	/// </summary>
	private void AddText(UIText font, string text, float x, float y)
	{
		UITextInstance textInstance = font.addTextInstance(text, 0f, 0f);
		textInstance.pixelsFromTopLeft((int)(y / UI.scaleFactor), (int)((x - textInstance.width * 0.5f) / UI.scaleFactor));
		addChild(textInstance);
	}

	private void AddFlag(UIToolkit sprites, int flag, float x, float y)
	{
		UISprite sprite = sprites.addSprite(GameConstants.Instance.FlagsFilenames[flag]);
		sprite.pixelsFromTopLeft((int)((y - sprite.height * 0.5f) / UI.scaleFactor), (int)((x - sprite.width * 0.5f) / UI.scaleFactor));
		addChild(sprite);
	}
}
