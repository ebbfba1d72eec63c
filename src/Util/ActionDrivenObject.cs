// Something that is started once and later finishes by itself; subclasses hook onStart and
// call finish.
namespace Util {
  public abstract class ActionDrivenObject : IFreeable {
    private ActionState state_ = ActionState.NOT_STARTED;

    public void start() {
      state_ = ActionState.STARTED;
      onStart();
    }

    protected virtual void onStart() {
    }

    protected void finish() {
      state_ = ActionState.FINISHED;
    }

    public ActionState getState() {
      return state_;
    }

    public bool isFinished() {
      return state_ == ActionState.FINISHED;
    }

    public virtual void free() {
    }
  }
}
