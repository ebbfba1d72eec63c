// A draw pile: hands out every item once in a random order, then reshuffles and starts over.
using System.Collections.Generic;
using Math;

namespace Util {
  public class Deck<T> {
    private List<T> cards_;
    private int next_;

    /// <summary>
    /// The deck keeps its own copy of the items.
    /// </summary>
    public Deck(List<T> items) {
      cards_ = new List<T>(items);
      next_ = cards_.Count;
    }

    public T drawNext() {
      if (next_ >= cards_.Count) {
        shuffle();
        next_ = 0;
      }
      return cards_[next_++];
    }

    private void shuffle() {
      for (int i = cards_.Count - 1; i > 0; --i) {
        int j = RandomMgr.Instance.randIntUpto(i + 1);
        T card = cards_[i];
        cards_[i] = cards_[j];
        cards_[j] = card;
      }
    }
  }
}
