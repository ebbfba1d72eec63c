namespace Game {
  /// <summary>
  /// Starts the spawning of energies and towers.
  /// </summary>
  public class TriggerStartSpawning : Trigger {
    public TriggerStartSpawning() { }

    public override void listen() {
    }

    public void onTrigger(GameEvent e) {
    }

    public override void update(float elapsedTime) { }

    public override object Clone() {
      TriggerStartSpawning t = new TriggerStartSpawning();
      return t;
    }

    public override void free() {
    }

    public static TriggerStartSpawning Parse(string value) {
      return new TriggerStartSpawning();
    }
  } // end class TriggerStartSpawning
} // end namespace Game
