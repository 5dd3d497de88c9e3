using Android.App;
using Android.Graphics.Drawables;

namespace EvbeVo.v2.Client.Android
{
/// <summary>
/// Fragment host that builds prompts with TALNOFENPromptBuilder.
/// </summary>
public class TALNOFENPromptAppCompatDialogFragment : Acr.UserDialogs.Fragments.PromptAppCompatDialogFragment
{
    protected override Dialog CreateDialog(Acr.UserDialogs.PromptConfig config)
    {
        return new TALNOFENPromptBuilder().Build(AppCompatActivity, config);
    }
}
}
