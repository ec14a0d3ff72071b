/// <summary>
/// Holds one product's title, description, price and id as text, as handed to StoreManager's
/// OnProductRequest, with a ToString that lists all four fields.
/// </summary>
public class StoreProduct {
    public string title;
    public string description;
    public string price;
    public string id;

    public StoreProduct() { }

    public StoreProduct(string title, string description, string price, string id) {
        this.title = title;
        this.description = description;
        this.price = price;
        this.id = id;
    }

    public override string ToString() {
        return string.Format("Title: {0}, Description: {1}, Price: {2}, ID: {3}", 
            title, description, price, id);
    }
}
