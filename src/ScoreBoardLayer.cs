/*
 * Builds a two-sided scoreboard. Each player gets a half-scale flag in a top corner, a row of four
 * tinted balls under it, and a vertical column of score lights below that. The left side is built
 * first, so index 0 in balls and scores is the left player and index 1 the right. SetBallsCount
 * and SetScores later change only the alpha, scale and position of the sprites made here.
 * Positions are worked out in screen pixels and divided by UI.scaleFactor when passed to
 * pixelsFromTopLeft.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreBoardLayer : LayerBase
{
    private UIToolkit sprites;
    private UIToolkit sprites2;
	private int numPointsToWin;

    public class ScoreLight {
        public UISprite bck;
        public UISprite light;
        public ScoreLight(UISprite bck, UISprite light) {
            this.bck = bck;
            this.light = light;
        }
    }

    private List<List<ScoreLight>> scores = new List<List<ScoreLight>>();
    private List<List<UISprite>> balls = new List<List<UISprite>>();

    public void Init(UIToolkit sprites, UIToolkit sprites2, int flag1, int flag2, Color col1, Color col2, int numPointsToWin)
    {
        this.sprites = sprites;
        this.sprites2 = sprites2;
		this.numPointsToWin = numPointsToWin;
        
        float padding = 60 * UI.scaleFactor;
        float side_padding = 5 * UI.scaleFactor;
        UITextureInfo info = sprites.textureInfoForFilename("point-light.png");

        beginUpdates();

        UISprite flag1Sprite = sprites.addSprite(GameConstants.Instance.FlagFilename(flag1), 0, 0);
        Vector3 flagScale = flag1Sprite.localScale;
        flagScale.x = flagScale.y = 0.5f;
        flag1Sprite.scale = flagScale;
        flag1Sprite.pixelsFromTopLeft((int)(padding / UI.scaleFactor), (int)(side_padding / UI.scaleFactor));

        addChild(flag1Sprite);

        // The balls start just below the flag, and the returned ball height then shifts the lights
        // down below the balls.
        float height = AddBalls(side_padding, -flag1Sprite.localPosition.y + flag1Sprite.height, col1, 4, true);

        AddLights(2 * side_padding, -flag1Sprite.localPosition.y + flag1Sprite.height + height, col1);

        UISprite flag2Sprite = sprites.addSprite(GameConstants.Instance.FlagFilename(flag2), 0, 0);
        flag2Sprite.scale = flagScale;
        // Right-aligns the second flag: its left edge is Screen.width minus its width and the side
        // padding.
        flag2Sprite.pixelsFromTopLeft((int)(padding / UI.scaleFactor), (int)((Screen.width - flag2Sprite.width - side_padding) / UI.scaleFactor));

        addChild(flag2Sprite);

        float rightLightsX = Screen.width - 2 * side_padding - info.sourceSize.x;

		height = AddBalls(Screen.width - side_padding, -flag2Sprite.localPosition.y + flag2Sprite.height, col2, 4, false);

        AddLights(rightLightsX, -flag2Sprite.localPosition.y + flag2Sprite.height + height, col2);

        endUpdates();
    }

	/// <summary>
	/// Lays out numberOfBalls half-scale balls starting at startx, growing to the right. When
	/// leftToRight is false they grow to the left, with startx as the right edge of the first ball.
	/// Returns the scaled ball height.
	/// </summary>
	private float AddBalls(float startx, float topy, Color col, int numberOfBalls, bool leftToRight) {
		float ballScale = 0.5f;
		UITextureInfo info = sprites2.textureInfoForFilename("ball-bck.png");
		float padding = info.sourceSize.x * 0.1f;
		
		List<UISprite> playerBalls = new List<UISprite>();

		float ballx = startx;
		if (!leftToRight)
			ballx -= info.sourceSize.x * ballScale;
				
		for (int i = 0; i < numberOfBalls; i++)
		{
			UISprite ball = sprites2.addSprite("ball-bck.png", 0, 0);
			ball.pixelsFromTopLeft((int)((topy + padding) / UI.scaleFactor), (int)(ballx / UI.scaleFactor));
			ball.color = col;
			ball.localScale = new Vector3(ballScale, ballScale, ball.localScale.z);
			addChild(ball);
			if (leftToRight) {
				ballx += ball.width + padding;
			} 
			else {
				ballx -= ball.width + padding;
			}
			playerBalls.Add(ball);
		}
		this.balls.Add(playerBalls);


		return info.sourceSize.y * ballScale;
	}

	public void SetBallsCount(int player, int ballCount) {
		if (player >= balls.Count || player < 0)
			return;

		List<UISprite> playerBalls = balls[player];
		Debug.Log("Ball Count" + ballCount);
		for (int i = 0; i < playerBalls.Count; i++) {
			UISprite ball = playerBalls[i];
			Color ballColor = ball.color;
			// Shows the first ballCount balls and makes the rest transparent. A count above four
			// shows all of them, and zero or less hides them all.
			ballColor.a = i < ballCount ? 1 : 0;
			ball.color = ballColor;
		}
	}

    private void AddLights(float x, float topy, Color col) {
		int numberOfLevels = this.numPointsToWin;
        UITextureInfo info = sprites.textureInfoForFilename("point-light.png");
        float padding = info.sourceSize.y * 0.2f;
        // lampy starts at the lowest lamp and moves upward, so index 0 is at the bottom. With
        // sourceSize.y 20 and three points, padding is 4 and the first lamp sits at topy + 64.
        float lampy = topy + numberOfLevels * info.sourceSize.y + (numberOfLevels - 2) * padding;

        // Lamps start fully transparent, so no score shows until SetScores is called.
        col.a = 0;

        var playerLights = new List<ScoreLight>();

        for (int j = 0; j < numberOfLevels; j++)
        {
            UISprite point = sprites.addSprite("point-light.png", 0, 0);
            point.pixelsFromTopLeft((int)(lampy / UI.scaleFactor), (int)(x / UI.scaleFactor));
            addChild(point);

            // Each light uses two sprites: an untinted background, and a tinted lamp on top whose
            // alpha and scale show the score.
            UISprite lamp = sprites.addSprite("point-light.png", 0, 0);
            lamp.pixelsFromTopLeft((int)(lampy / UI.scaleFactor), (int)(x / UI.scaleFactor));
            lamp.color = col;
            lamp.centerize();
            addChild(lamp);

            playerLights.Add(new ScoreLight(point, lamp));

            lampy -= point.height + padding;
        }
        scores.Add(playerLights);        
    }

    public void SetScores(int index, int score, int potentialScore)
    {
        if (index >= scores.Count || index < 0)
            return;
        var lightsGroup = scores[index];

        for (int i = 0; i < lightsGroup.Count; i++)
        {
            var scoreLight = lightsGroup[i];
            var lamp = scoreLight.light;

            var color = lamp.color;
            var scale = lamp.scale;

            // With score 2, potentialScore 4 and five lights, lights 0 and 1 are full size, lights
            // 2 and 3 are half size, and light 4 is hidden.
            if (i < score)
            {
                color.a = 1;
                scale.x = scale.y = 1.0f;
            }
            else if (i < potentialScore)
            {
                color.a = 1;
                scale.x = scale.y = 0.5f;
            }
            else
                color.a = 0;
            lamp.color = color;
            lamp.scale = scale;
            // Re-centres the lamp over its background after rescaling, using the background's
            // top-left corner and the difference in size.
            lamp.pixelsFromTopLeft((int)((-scoreLight.bck.localPosition.y + (scoreLight.bck.height - lamp.height) * 0.5f) / UI.scaleFactor), (int)((scoreLight.bck.localPosition.x + (scoreLight.bck.width - lamp.width) * 0.5f) / UI.scaleFactor));
        }
    }
} // ScoreBoardLayer
