#include <ctype.h>
#include "unity.h"

void setUp(void) {}
void tearDown(void) {}

void test_UppercasesLetters(void) { TEST_ASSERT_EQUAL_CHAR('A', toupper('a')); }
