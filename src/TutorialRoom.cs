/// <summary>
/// Room that covers the view with a black image scaled by 12 and queues the intro_1 and intro_2
/// messages. It runs the tutorial each update while it reports ready, then switches to the Title
/// room.
/// </summary>
public class TutorialRoom : Room {
    private Logic.Instance black;

    public TutorialRoom(Game game) : base(game) {
        Logic.Cam.SetPosition(0, 0);
        black = new Logic.Instance(0, 0);
        Logic.Image.Set(black, "black");
        Logic.Image.SetScale(black, 12);

        game.tutorial.AddMessage(
            "intro_1",
            "intro_2"
        );

        game.tutorial.Start();
    }

    public override void Update() {
        if (game.tutorial.IsReady()) {
            game.tutorial.Update();
        } else {
            game.GoToRoom(new Title(game, true));
        }
    }
    public override void Destroy() {
        black.Destroy();
    }
}
