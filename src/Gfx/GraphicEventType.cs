// Events a graphic sends to its listeners (Graphic.addEventListener).
namespace Gfx {
    public enum GraphicEventType {
        FINISHED
    }
}
