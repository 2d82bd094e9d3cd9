using System.Collections.Generic;

/// <summary>
/// First-time offer state (JSON). status is e.g. "ready", "active" or "finished"; the offer pays
/// installment_count installments of installment_amount, one each installment_frequency seconds.
/// </summary>
public class FirstTimeOfferData
{
    public string status;
    public List<BundlePrize> prizes;
    public long installment_amount;
    public int installment_count;
    public long installment_frequency;
    public int current_installment;
    public List<bool> installment_claimed;
    public long next_installment_timestamp;
}
