/*
 * Holds one collectible placed on a grid cell, shown with the sprite whose list index equals its
 * id. The constructor places that sprite at the cell's stage position. Collect records the pickup
 * in save data, credits coins and spawns the coin and figure effects, then destroys the object.
 * LoadImages must run before any instance is built, because the constructor indexes the static
 * list.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;

public class Haniwa : GridObject
{
    public static List<SpriteResource> sprites;

    private Game game;
    private int  id;

    public Haniwa(Game game, Stage stage, GridCell cell, int id) : base(stage, cell)
    {
        this.game = game;
        this.id   = id;

        float xx = stage.GetX(cell.col);
        float yy = stage.GetY(cell.row);

        instance = new Instance(xx, yy);
        Image.Set(instance, sprites[id]);
    }

    public static void LoadImages(HaniwaLoader loader)
    {
        sprites = new List<SpriteResource>();
        // Slot 0 holds a second copy of the id-1 image, so that list indices match ids counted
        // from 1.
        sprites.Add(new SpriteResource("Haniwa/" + loader.GetHaniwaName(1))); // ダミー

        for (int i = 1; i <= loader.GetHaniwaCount(); i++)
        {
            sprites.Add(new SpriteResource("Haniwa/" + loader.GetHaniwaName(i)));
        }
    }

    public void Collect()
    {
        game.saveDataManager.CollectHaniwa(id);

        int reward;
        // When haniwaGetCount reads 1 at this point, the reward is the current level-up cost
        // instead of the id's table reward.
        if (game.saveDataManager.saveData.haniwaGetCount == 1)
        {
            reward =  game.GetLevelUpCost();
        }
        else
        {
            reward = game.haniwaLoader.GetHaniwaReward(id, -1);
        }
        // The coin count grows with the natural log of the reward, and is never below 1. For
        // example, reward 1000, coinCoefficient 10 and coinStepValue 2 give 1 + floor(ln(100) × 2)
        // = 1 + floor(9.21) = 10 coins. The credited amount is the full reward, not the coin
        // count.
        int         coinCount = Mathf.Max(1, 1 + Mathf.FloorToInt(Mathf.Log(reward / game.overallSettingsLoader.settings.coinCoefficient) * game.overallSettingsLoader.settings.coinStepValue));
        game.saveDataManager.IncreaseCoins(reward);
        stage.SpawnCoins(coinCount, currentCell);
        stage.SpawnHaniwa(instance.X, instance.Y, sprites[id], currentCell);
        Destroy();
    }
}
