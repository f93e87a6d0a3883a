/*
 * Names the three game stages around the explosion.
 */
namespace GameControl
{
    enum GameStage
    {
        BeforeExplosion,
        Exploding,
        AfterExplosion
    }
}
