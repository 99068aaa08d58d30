/// <summary>
/// Mutable tuples of one to three items. Each larger tuple extends the smaller one, so a
/// Tuple&lt;A, B, C&gt; can be passed where a Tuple&lt;A&gt; is expected.
/// </summary>
public class Tuple<T1> {
	public T1 Item1;

	public Tuple(T1 item1) {
		Item1 = item1;
	}

	public T1 First() {
		return Item1;
	}
}

public class Tuple<T1, T2> : Tuple<T1> {
	public T2 Item2;

	public Tuple(T1 item1, T2 item2) : base(item1) {
		Item2 = item2;
	}

	public T2 Second() {
		return Item2;
	}
}

public class Tuple<T1, T2, T3> : Tuple<T1, T2> {
	public T3 Item3;

	public Tuple(T1 item1, T2 item2, T3 item3) : base(item1, item2) {
		Item3 = item3;
	}

	public T3 Third() {
		return Item3;
	}
}
