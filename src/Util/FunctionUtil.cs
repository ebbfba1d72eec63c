// Partial application: Bind fixes all the arguments of an action, BindLast fixes its last one.
using System;

namespace Util {
  public static class FunctionUtil {
    public static Action Bind<A>(Action<A> action, A a) {
      return () => action(a);
    }

    public static Action Bind<A, B>(Action<A, B> action, A a, B b) {
      return () => action(a, b);
    }

    public static Action<A> BindLast<A, B>(Action<A, B> action, B b) {
      return (a) => action(a, b);
    }

    public static Action<A, B> BindLast<A, B, C>(Action<A, B, C> action, C c) {
      return (a, b) => action(a, b, c);
    }

    public static Action<A, B, C> BindLast<A, B, C, D>(Action<A, B, C, D> action, D d) {
      return (a, b, c) => action(a, b, c, d);
    }
  }
}
