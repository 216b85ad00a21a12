/*
 * Normal kill zone with no behaviour beyond KillingField.
 */
using UnityEngine;

public class NormalKillingField : KillingField
{
}
