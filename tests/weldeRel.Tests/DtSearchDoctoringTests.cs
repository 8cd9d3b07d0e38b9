using weldeRel.Classes.Util;
using Xunit;

namespace weldeRel.Tests
{
    public class DtSearchDoctoringTests
    {
        public DtSearchDoctoringTests()
        {
            TestEnvironment.Init();
        }

        [Fact]
        public void DefaultSearchDropsOperatorsPunctuationAndPartNumbersAndAndsTheWords()
        {
            string query = DtSearchDoctoring.DoctorAndTokenizeText("Smith AND (Jones), w/09 invoice", "Default");

            Assert.Equal("smith* AND  jones* AND  invoice*", query.Trim());
        }

        [Fact]
        public void SingleCharactersStayWithoutWildcardAndAreStillSearched()
        {
            Assert.Equal("x AND  ray*", DtSearchDoctoring.DoctorAndTokenizeText("x ray", "Default").Trim());
        }

        [Fact]
        public void CriteriaPlaceTheWildcards()
        {
            Assert.Equal("ab* cd*", DtSearchDoctoring.DoctorAndTokenizeText("Ab cd", "Begins With"));
            Assert.Equal("*ab *cd", DtSearchDoctoring.DoctorAndTokenizeText("ab cd", "Ends With"));
            Assert.Equal("*ab  cd*", DtSearchDoctoring.DoctorAndTokenizeText("ab cd", "Contains"));
            Assert.Equal("Ab cd", DtSearchDoctoring.DoctorAndTokenizeText("Ab cd", "Equal to"));
            Assert.Equal("Ab cd", DtSearchDoctoring.DoctorSearchText("Ab cd", "Equal to"));
        }
    }
}
