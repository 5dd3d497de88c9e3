/*
 * Extends ProjectMain with a company name for list display. The copying constructor takes a fixed
 * set of fields from an existing ProjectMain; any base member it does not assign keeps its
 * default.
 */
#nullable enable
using EvbeVo.v2.Client.Domain.Entities;

namespace EvbeVo.v2.Client.BusinessLogic.Shared.Datamodels;

public class ProjectMainListModel : ProjectMain
{
    public ProjectMainListModel() { }

    public ProjectMainListModel(ProjectMain projectMain, string bedrijfsnaam)
    {
        Id = projectMain.Id;
        DebtorId = projectMain.DebtorId;
        InspectionAddressId = projectMain.InspectionAddressId;
        ContactpersonId = projectMain.ContactpersonId;
        Number = projectMain.Number;
        StartDate = projectMain.StartDate;
        EndDate = projectMain.EndDate;
        ResponsibleEmployeeId = projectMain.ResponsibleEmployeeId;
        Description = projectMain.Description;
        TypeId = projectMain.TypeId;
        PhaseId = projectMain.PhaseId;
        StatusId = projectMain.StatusId;
        Completed = projectMain.Completed;
        Bedrijfsnaam = bedrijfsnaam;
    }

    private string? _bedrijfsnaam;
    public string? Bedrijfsnaam
    {
        get => _bedrijfsnaam;
        set
        {
            // string.Equals compares ordinally, and two nulls count as equal, so setting the same
            // name raises no change notification.
            if (string.Equals(_bedrijfsnaam, value))
                return;
            _bedrijfsnaam = value;
            OnPropertyChanged(nameof(Bedrijfsnaam));
        }
    }
}
